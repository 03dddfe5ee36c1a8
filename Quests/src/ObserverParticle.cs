/*
 * Subscribes to a named integer Observable and replays particle systems when its value changes, or
 * only when it rises if increaseOnly is set.
 */
using UnityEngine;

public class ObserverParticle : MonoBehaviour {

    #region Serialized Attributes
    [SerializeField, Tooltip("Target value, such as PlayerCurrency.Coins")]
    string target;
    [SerializeField, Tooltip("If true, particles will only trigger on increases of target value.")]
    bool increaseOnly;
    [SerializeField, Tooltip("Particles to trigger.")]
    ParticleSystem[] particles;
    #endregion

    int prevValue;
    Observable<int> observable;
    void Start()
    {
        observable = Observable<int>.Find(target);
        observable.AddObserver(OnValueChanged);
        // Records the starting value as the baseline for the first comparison.
        prevValue = observable.Value;
    }

    void OnDestroy()
    {
        if (observable != null)
        {
            observable.RemoveObserver(OnValueChanged);
        }
    }

    void OnValueChanged()
    {
        if(observable == null)
        {
            return;
        }

        // Compares against the last seen value, so an unchanged value counts as not increased.
        bool increased = observable.Value > prevValue;
        prevValue = observable.Value;

        if (!increaseOnly || increased)
        {

            for (int i = 0; i < particles.Length; i++)
            {
                // Stopping before playing restarts the effect even if it is still running.
                particles[i].Stop();
                particles[i].Play();
            }
        }
    }

}
