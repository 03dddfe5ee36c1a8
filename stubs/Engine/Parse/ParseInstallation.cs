// Stand-in for the Parse SDK's installation type, which the game only declares a field of.
namespace Parse
{
    public class ParseInstallation
    {
    }
}
