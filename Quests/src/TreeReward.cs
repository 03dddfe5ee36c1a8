/*
 * Makes a tree reward tappable. SetYardReward stores a completion callback and adds a particle
 * effect. A tap while IsAnimating spawns one YardReward, and when it finishes, its callback
 * destroys the particles and the transform it is handed, then reports completion.
 */
using UnityEngine;

/*
 * Used for tree rewards that pop out from YardRewards when you harvest a pumpkin on the tree
 */
public class TreeReward : MonoBehaviour
{
    private YardReward yardReward;
    public delegate void CompletionDelegate( TreeReward treeReward );
    public CompletionDelegate completionDelegate;
    private ParticleSystem particleSystem;
    public bool HasAddedReward { get; set; }
    public bool IsAnimating { get; set; }

    public void SetYardReward(CompletionDelegate completionDelegate = null)
    {
        this.completionDelegate = completionDelegate;
        AddParticleEffect();
    }
    void OnMouseUp()
    {
        // HasAddedReward blocks repeat taps, so each tree reward creates one YardReward.
        if (yardReward == null && IsAnimating && !HasAddedReward)
        {
            yardReward = Instantiate(TreeRewardsManager.Instance.YardRewardPrefab, transform);
            yardReward.transform.position = transform.position;
            yardReward.transform.rotation = Quaternion.identity;
            HasAddedReward = true;
            yardReward.ConfigureRewards(transform, delegate (Transform obj)
            {
                if(particleSystem!=null)
                    Destroy(particleSystem.gameObject);
                obj.localScale = Vector3.one;
                Destroy(obj.gameObject);
                if (completionDelegate != null)
                    completionDelegate(this);

                // Cleared after the call so completion is reported at most once.
                completionDelegate = null;
            });
        }
    }

    void AddParticleEffect()
    {
        // Loaded from Resources and parented here; only a successful instance is kept so the
        // callback can destroy it later.
        ParticleSystem particleSystem = Instantiate( Resources.Load<ParticleSystem>("Prefabs/TreeParticles"),transform);
        if(particleSystem != null)
        {
            this.particleSystem = particleSystem;
            particleSystem.transform.position = transform.position;
        }
    }
}
