/*
 * Changes fighter Animators' StanceX and StanceY floats, either at once or through a spawned
 * StanceAgent. Each StanceType maps to a fixed blend point. SwitchToStance spawns a child agent
 * that animates toward that point and calls AgentDead when finished, so activeAgents holds only
 * fighters still mid-transition.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StanceAnimationUtility : MonoBehaviour
{
    static StanceAnimationUtility _instance;
    public static StanceAnimationUtility Instance
    {
        get
        {
            if( _instance == null ) _instance = FindObjectOfType<StanceAnimationUtility>();
            return _instance;
        }
    }

    readonly Dictionary<StanceType, Vector2> blendForStance = new Dictionary<StanceType, Vector2>()
    {
        { StanceType.Normal, new Vector2(0, -5) },
        { StanceType.Lower, new Vector2(-3, -5) },
        { StanceType.Upper, new Vector2(2.8f, -5) }
    };

    public StanceAgent agentPrefab;
    public float yBlendValueForSwitch;
    public float secToChangeStance;
    
    List<StanceAgent> activeAgents;

    // Use this for initialization
    void Start()
    {
        activeAgents = new List<StanceAgent>();
    }

    public void InstantSwitch(Animator fighter, StanceType target)
    {
        fighter.SetFloat("StanceX", blendForStance[target].x);
        fighter.SetFloat("StanceY", blendForStance[target].y);
    }

    public bool SwitchToStance(Animator fighter, StanceType target)
    {
        if (target == StanceType.None) return false;
        // Each fighter gets at most one agent, and a switch requested while one is running is
        // refused rather than queued.
        if (activeAgents.FirstOrDefault( p => p.fighter == fighter )) return false;

        Vector2 currentBlend = new Vector2( fighter.GetFloat("StanceX"), fighter.GetFloat("StanceY") );
        // When the current blend is already within 0.1 of the target, nothing is spawned and the
        // method returns false.
        if (Vector2.Distance(blendForStance[target], currentBlend) < 0.1f) return false;

        StanceAgent newAgent = Instantiate(agentPrefab, transform, false);
        newAgent.fighter = fighter;
        newAgent.startBlend = currentBlend;
        newAgent.endBlend = blendForStance[target];

        activeAgents.Add(newAgent);

        return true;
    }

    public void AgentDead(StanceAgent agent)
    {
        activeAgents.Remove(agent);
    }
}
