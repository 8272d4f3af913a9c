// Stand-in for the iTween tweening library: MoveTo/RotateTo/ValueTo run over time as a component on the target; callbacks go by method name through SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these two curves exist here, so any other name passed as easetype makes Enum.Parse in
    /// Setup throw.
    /// </summary>
    public enum EaseType
    {
        easeInExpo,
        linear,
    }

    private enum Kind { Move, Rotate, Value }

    private Kind m_kind;
    private Hashtable m_args;
    /// <summary>
    /// Linear by default, unlike iTween, whose default ease is easeOutExpo.
    /// </summary>
    private EaseType m_ease = EaseType.linear;
    private float m_time = 1f;
    private float m_speed;
    private float m_delay;
    private float m_elapsed;
    private bool m_started;
    private bool m_stopped;
    private Vector3 m_fromVec;
    private Vector3 m_toVec;
    private bool m_hasFloat;
    private float m_fromFloat;
    private float m_toFloat;

    // Keys are matched without regard to case ("EaseType" and "easetype" are the same key).
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i].ToString()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value);
    }

    // One frame of damped approach of currentValue to targetValue.
    public static float FloatUpdate(float currentValue, float targetValue, float speed)
    {
        return currentValue + (targetValue - currentValue) * speed * Time.deltaTime;
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null)
            return;
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        if (args != null)
        {
            foreach (DictionaryEntry e in args)
                table[e.Key.ToString()] = e.Value;
        }
        // a new move or rotate replaces the one of its kind already running on the object
        if (kind != Kind.Value)
        {
            foreach (iTween running in target.GetComponents<iTween>())
            {
                if (running.m_kind == kind)
                    running.Stop();
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.Setup(kind, table);
    }

    /// <summary>
    /// Only easetype, time, speed, delay, from and to are read, so keys that iTween honors, such as
    /// looptype, islocal, onstart and oncompleteparams, have no effect here.
    /// </summary>
    private void Setup(Kind kind, Hashtable args)
    {
        m_kind = kind;
        m_args = args;
        if (args.ContainsKey("easetype"))
        {
            object ease = args["easetype"];
            m_ease = ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
        }
        if (args.ContainsKey("time"))
            m_time = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("speed"))
            m_speed = Convert.ToSingle(args["speed"]);
        if (args.ContainsKey("delay"))
            m_delay = Convert.ToSingle(args["delay"]);
        // ValueTo drives only floats here, and only when both from and to are given; iTween also
        // tweens Vector2, Vector3, Color and Rect values.
        if (kind == Kind.Value && args.ContainsKey("from") && args.ContainsKey("to"))
        {
            m_hasFloat = true;
            m_fromFloat = Convert.ToSingle(args["from"]);
            m_toFloat = Convert.ToSingle(args["to"]);
        }
    }

    // Start values are taken when the delay is over, as the object stands then.
    private void Begin()
    {
        m_started = true;
        if (m_kind == Kind.Move)
        {
            m_fromVec = transform.position;
            m_toVec = m_args.ContainsKey("position") ? (Vector3)m_args["position"] : m_fromVec;
        }
        else if (m_kind == Kind.Rotate)
        {
            m_fromVec = transform.eulerAngles;
            Vector3 to = m_args.ContainsKey("rotation") ? (Vector3)m_args["rotation"] : m_fromVec;
            // turn the short way round on each axis
            m_toVec = new Vector3(m_fromVec.x + DeltaAngle(m_fromVec.x, to.x),
                                  m_fromVec.y + DeltaAngle(m_fromVec.y, to.y),
                                  m_fromVec.z + DeltaAngle(m_fromVec.z, to.z));
        }
        if (m_speed > 0f && m_kind != Kind.Value)
        {
            float dx = m_toVec.x - m_fromVec.x, dy = m_toVec.y - m_fromVec.y, dz = m_toVec.z - m_fromVec.z;
            m_time = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz) / m_speed;
        }
    }

    private void Stop()
    {
        m_stopped = true;
        Destroy(this);
    }

    void Update()
    {
        if (m_stopped)
            return;
        float dt = Time.deltaTime;
        if (m_delay > 0f)
        {
            m_delay -= dt;
            if (m_delay > 0f)
                return;
            dt = -m_delay;
            m_delay = 0f;
        }
        if (!m_started)
            Begin();
        m_elapsed += dt;
        bool done = m_time <= 0f || m_elapsed >= m_time;
        float t = done ? 1f : Ease(m_ease, m_elapsed / m_time);
        Apply(t);
        if (done)
        {
            Stop();
            Call("oncomplete", "oncompletetarget", null);
        }
    }

    private void Apply(float t)
    {
        switch (m_kind)
        {
            case Kind.Move:
                transform.position = Lerp(m_fromVec, m_toVec, t);
                Call("onupdate", "onupdatetarget", null);
                break;
            case Kind.Rotate:
                transform.eulerAngles = Lerp(m_fromVec, m_toVec, t);
                Call("onupdate", "onupdatetarget", null);
                break;
            case Kind.Value:
                if (m_hasFloat)
                    Call("onupdate", "onupdatetarget", m_fromFloat + (m_toFloat - m_fromFloat) * t);
                break;
        }
    }

    private void Call(string methodKey, string targetKey, object value)
    {
        string method = m_args[methodKey] as string;
        if (string.IsNullOrEmpty(method))
            return;
        GameObject receiver = m_args.ContainsKey(targetKey) ? m_args[targetKey] as GameObject : gameObject;
        if (receiver == null)
            return;
        if (value != null)
            receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        else
            receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    private static float DeltaAngle(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }

    private static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeInExpo:
                return (float)Math.Pow(2.0, 10.0 * (t - 1f));
            default:
                return t;
        }
    }
}
