/*
 * Animates one fighter's stance blend over secToChangeStance seconds, then writes the exact end
 * values, unregisters from StanceAnimationUtility and destroys itself. StanceX moves linearly,
 * while StanceY passes through the shared midBlendY at the halfway point.
 */
using UnityEngine;

public class StanceAgent : MonoBehaviour
{
    public Animator fighter;

    public Vector2 startBlend;
    public Vector2 endBlend;

    float progress;
    float total;
    float half;
    float midBlendY;

    // Use this for initialization
    void Start()
    {
        progress = 0;

        total = StanceAnimationUtility.Instance.secToChangeStance;
        half = total / 2.0f;
        midBlendY = StanceAnimationUtility.Instance.yBlendValueForSwitch;
    }

    // Update is called once per frame
    void Update()
    {
        progress += Time.deltaTime;

        // A destroyed fighter also ends the agent, so the utility stops treating it as busy.
        if(fighter == null || progress >= total)
        {
            if (fighter != null)
            {
                fighter.SetFloat("StanceX", endBlend.x);
                fighter.SetFloat("StanceY", endBlend.y);
            }

            StanceAnimationUtility.Instance.AgentDead(this);
            Destroy(gameObject);
            return;
        }

        fighter.SetFloat("StanceX", Mathf.Lerp( startBlend.x, endBlend.x, progress / total));

        if (progress < half)
        {
            fighter.SetFloat("StanceY", Mathf.Lerp(startBlend.y, midBlendY, progress / half));
        }
        else
        {
            // Example: with total 1 and half 0.5, at progress 0.75 StanceY is halfway from
            // midBlendY to endBlend.y.
            fighter.SetFloat("StanceY", Mathf.Lerp(midBlendY, endBlend.y, (progress - half) / half));
        }
    }
}
