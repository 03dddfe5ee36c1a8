using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A burst of particles (coins, gems, stars...) flying one after another from where a reward was
/// collected to its counter. Each takes its death tint as it lands, and the storm removes itself
/// after the last one.
/// </summary>
public class ParticleStorm : MonoBehaviour
{
    private const float FlightTime = 0.75f;
    private const float LaunchInterval = 0.04f;

    [SerializeField, Tooltip("One particle; the storm makes a copy for each.")]
    private Image particlePrefab;

    private readonly List<Image> particles = new List<Image>();
    private Vector3 from;
    private Vector3 to;
    private Transform worldAnchor;
    private Vector3 anchorOffset;
    private Color deathTint = Color.white;
    private float elapsed;

    /// <summary>
    /// With a world anchor the particles leave from the anchor's current place, so a storm started
    /// on a moving object follows it.
    /// </summary>
    public void Init(Vector3 from, Vector3 to, int particleCount, Transform worldAnchor)
    {
        this.from = from;
        this.to = to;
        this.worldAnchor = worldAnchor;

        if (worldAnchor != null)
        {
            anchorOffset = from - worldAnchor.position;
        }

        for (int i = 0; i < particleCount; i++)
        {
            Image particle = Instantiate(particlePrefab, transform);
            particle.transform.position = from;
            particles.Add(particle);
        }
    }

    /// <summary>
    /// A null sprite keeps the prefab's own art.
    /// </summary>
    public void ConfigureStorm(Sprite sprite, Color deathTint)
    {
        this.deathTint = deathTint;

        if (sprite == null)
        {
            return;
        }

        foreach (Image particle in particles)
        {
            particle.sprite = sprite;
        }
    }

    private void Update()
    {
        // Unscaled, so rewards still fly while the game is paused.
        elapsed += Time.unscaledDeltaTime;

        Vector3 start = worldAnchor != null ? worldAnchor.position + anchorOffset : from;

        for (int i = 0; i < particles.Count; i++)
        {
            float progress = (elapsed - i * LaunchInterval) / FlightTime;
            particles[i].transform.position = Vector3.Lerp(start, to, progress);

            if (progress >= 1f && particles[i].gameObject.activeSelf)
            {
                particles[i].color = deathTint;
                particles[i].gameObject.SetActive(false);
            }
        }

        if (elapsed >= (particles.Count - 1) * LaunchInterval + FlightTime)
        {
            Destroy(gameObject);
        }
    }
}
