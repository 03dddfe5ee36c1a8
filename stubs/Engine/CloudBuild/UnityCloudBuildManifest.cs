// Stand-in for the cloud build manifest: none exists in a local build, so Instance stays null unless a test sets one.
public class UnityCloudBuildManifest
{
    public static UnityCloudBuildManifest Instance { get; set; }

    public string buildNumber = string.Empty;
}
