// A small working replacement for iTween: ValueTo counts from "from" to "to" over "time" seconds after "delay",
// sending each value to the "onupdate" method on the target object, as an int where "from" and "to" are ints.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable args;
    float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args) => target.AddComponent<iTween>().args = args;

    void Update()
    {
        elapsed += Time.deltaTime;
        float delay = Convert.ToSingle(args["delay"] ?? 0), from = Convert.ToSingle(args["from"]);
        if (elapsed < delay) return;
        float p = Math.Min(1, (elapsed - delay) / Convert.ToSingle(args["time"]));
        float value = from + (Convert.ToSingle(args["to"]) - from) * p;
        gameObject.SendMessage((string)args["onupdate"], args["from"] is int && args["to"] is int ? Mathf.RoundToInt(value) : (object)value);
        if (p >= 1) Destroy(this);
    }
}
