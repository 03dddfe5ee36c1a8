using UnityEngine;

public class KittyFaceTextureRandomizer : MonoBehaviour
{
    public int numColumns;

    public int numRows;

    public Material material;

    public int randmMin;
    public int randmMax;
    
    float cooldown = 0;
    float timeUntilUpdate;

    void Start()
    {
        // Random.Range with int arguments excludes the max, so the delay is a whole number of
        // seconds from randmMin to randmMax - 1; equal bounds return randmMin.
        cooldown = Random.Range(randmMin, randmMax);
        timeUntilUpdate = cooldown;
    }

    // Countdown from Cooldown to update anim on Start of countdown
    void Update()
    {
        timeUntilUpdate -= Time.deltaTime; //deltaTime returns the interval in seconds from the last frame to the current one.
        if (timeUntilUpdate <= 0)
        {
            SetTextureUpdate();
            cooldown = Random.Range(randmMin, randmMax);
            timeUntilUpdate = cooldown;
        }
    }

    void SetTextureUpdate()
    {
        float offsetX = 1.0f / numColumns;
        float offsetY = 1.0f / numRows;
        // Picks one cell of a numColumns by numRows atlas; with 4 columns, offsetX is 0.25 and u
        // is 0, 0.25, 0.5 or 0.75.
        float u = offsetX * Random.Range(0, numColumns);
        float v = offsetY * Random.Range(0, numRows);
        Vector2 offset = new Vector2(u, v);
        Debug.Log("Offset Value: " + offset);
        // This changes the shared material, so every renderer using it shows the same face.
        material.SetTextureOffset("_MainTex", offset);
    }

}
