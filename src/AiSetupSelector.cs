/*
 * Keeps a pool of AI setups, found through a cached scene lookup, that enemies draw from at random
 * or replace from table rows.
 */
using System.Linq;
using UnityEngine;

public class AiSetupSelector : MonoBehaviour
{
    private static AiSetupSelector _instance;
    public AiSetup[] setups;
    public static AiSetupSelector Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AiSetupSelector>();
            }
            return _instance;
        }
    }
    
    
    public AiSetup GetRandom()
    {
        // Random sort keys followed by First pick one entry; an empty array makes First throw.
        return setups.OrderBy(random => Random.Range(0.0f, 1.0f)).First();
    }

    public void OverrideSetupsFromTable(AiTableSetup[] tableSetups)
    {
        setups = tableSetups.Select(x => x.GetSetup()).ToArray();
    }

}
