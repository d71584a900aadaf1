// Small working replacement of the iTween animation library: MoveTo, RotateTo, ScaleTo, LookTo and Hash,
// with the keys and ease types the game passes. Each tween is a component that moves its object over scaled time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInOutCubic, easeInOutQuart, easeOutBack, easeInOutCirc }

    string _kind;
    bool _isLocal;
    Vector3 _from, _to;
    Quaternion _fromRot, _toRot;
    bool[] _axes;
    float _time, _elapsed;
    EaseType _ease;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    static float F(object o) => Convert.ToSingle(o);

    static EaseType Ease(Hashtable h)
    {
        object e = h["easetype"];
        if (e is EaseType t) return t;
        // A missing or unknown ease type falls back to easeOutQuad here, while iTween's default
        // ease is easeOutExpo.
        return e is string s && Enum.TryParse(s, out EaseType p) ? p : EaseType.easeOutQuad;
    }

    static iTween Begin(GameObject target, string kind, Hashtable args)
    {
        foreach (var old in target.GetComponents<iTween>()) if (old._kind == kind) Destroy(old);
        var tw = target.AddComponent<iTween>();
        tw._kind = kind;
        // Only the time, easetype and islocal keys are read here, so keys such as delay or
        // oncomplete have no effect, unlike in iTween.
        tw._time = args.ContainsKey("time") ? F(args["time"]) : 1f;
        tw._ease = Ease(args);
        tw._isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        return tw;
    }

    static void Setup(iTween tw, Vector3 current, Hashtable args, string full)
    {
        tw._from = current;
        Vector3 to = args.ContainsKey(full) ? (Vector3)args[full] : current;
        tw._axes = new[] { args.ContainsKey(full) || args.ContainsKey("x"), args.ContainsKey(full) || args.ContainsKey("y"), args.ContainsKey(full) || args.ContainsKey("z") };
        if (args.ContainsKey("x")) to.x = F(args["x"]);
        if (args.ContainsKey("y")) to.y = F(args["y"]);
        if (args.ContainsKey("z")) to.z = F(args["z"]);
        tw._to = to;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tw = Begin(target, "move", args);
        Setup(tw, tw._isLocal ? target.transform.localPosition : target.transform.position, args, "position");
    }
    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var tw = Begin(target, "scale", args);
        Setup(tw, target.transform.localScale, args, "scale");
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        var tw = Begin(target, "rotate", Hash("time", time));
        tw._fromRot = target.transform.rotation;
        tw._toRot = Quaternion.Euler(rotation);
    }

    public static void LookTo(GameObject target, Vector3 looktarget, float time)
    {
        var tw = Begin(target, "rotate", Hash("time", time));
        tw._fromRot = target.transform.rotation;
        Vector3 dir = looktarget - target.transform.position;
        tw._toRot = dir.sqrMagnitude > 1e-8f ? Quaternion.LookRotation(dir) : tw._fromRot;
    }

    static float Evaluate(EaseType e, float t)
    {
        switch (e)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
            case EaseType.easeInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (t - 1) * (t - 1) * (t - 1) * (t - 1);
            case EaseType.easeOutBack: { const float s = 1.70158f; float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
            case EaseType.easeInOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
            default: return t;
        }
    }

    void Update()
    {
        _elapsed += Time.deltaTime;
        float t = _time <= 0 ? 1 : Mathf.Clamp01(_elapsed / _time);
        float k = Evaluate(_ease, t);
        if (_kind == "rotate") transform.rotation = Quaternion.Slerp(_fromRot, _toRot, k);
        else
        {
            Vector3 cur = _kind == "scale" ? transform.localScale : _isLocal ? transform.localPosition : transform.position;
            Vector3 v = Vector3.LerpUnclamped(_from, _to, k);
            if (!_axes[0]) v.x = cur.x;
            if (!_axes[1]) v.y = cur.y;
            if (!_axes[2]) v.z = cur.z;
            if (_kind == "scale") transform.localScale = v;
            else if (_isLocal) transform.localPosition = v;
            else transform.position = v;
        }
        if (t >= 1) Destroy(this);
    }
}
