// Stand-in for the game's LANRIDORFlurry analytics wrapper, whose Flurry SDK can't be had here:
// each event is logged with Debug.Log instead of being sent.
using UnityEngine;

public class LANRIDORFlurry
{
    private static LANRIDORFlurry instance;
    public static LANRIDORFlurry Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LANRIDORFlurry();
            }
            return instance;
        }
    }

    private LANRIDORFlurry()
    {
    }

    /// <summary>
    /// An event with one unnamed parameter.
    /// </summary>
    public void pSetEventKeyVal(string eventName, string value)
    {
        Debug.Log("Flurry: " + eventName + " {value: " + value + "}");
    }

    public void pSetEventNameKeyVal(string eventName, string key, string value)
    {
        Debug.Log("Flurry: " + eventName + " {" + key + ": " + value + "}");
    }

    public void pSetEventStr(string eventName)
    {
        Debug.Log("Flurry: " + eventName);
    }
}
