/*
 * Animates a widget's four anchor offsets between two Vector4 values, packed as left, right,
 * bottom, top. Awake caches the UIWidget on the same object, and OnUpdate blends from and to by
 * the tween factor and writes the result through the offset property.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Offset")]
public class TweenOffset : UITweener
{
    public Vector4 from;
    public Vector4 to;

    private Transform mTrans;
    private UIWidget mAnchor;

    public Vector4 offset
    {
        get
        {
            if (mAnchor != null)
            {
                return new Vector4(mAnchor.leftAnchor.absolute, mAnchor.rightAnchor.absolute, mAnchor.bottomAnchor.absolute, mAnchor.topAnchor.absolute);
            }
            else
            {
                // Without a widget the offset reads as all zeros, because the Vector2 widens to a
                // Vector4, and writes are ignored.
                return Vector2.zero;
            }
        }
        set
        {
            if (mAnchor != null)
            {
                // Each component is cast to int, which drops the fraction: 15.9 becomes 15 and
                // -2.7 becomes -2.
                mAnchor.leftAnchor.absolute = (int) value.x;
                mAnchor.rightAnchor.absolute = (int) value.y;
                mAnchor.bottomAnchor.absolute = (int) value.z;
                mAnchor.topAnchor.absolute = (int) value.w;
            }
        }
    }

    void Awake()
    {
        mAnchor = GetComponent<UIWidget>();
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Linear blend per component: with from.x = 10, to.x = 30 and factor 0.25, left becomes 10
        // * 0.75 + 30 * 0.25 = 15.
        offset = from * (1f - factor) + to * factor;
    }

    static public TweenOffset Begin(GameObject go, float duration, Vector2 offset)
    {
        var comp = UITweener.Begin<TweenOffset>(go, duration, 0f);

        comp.from = comp.offset;
        // Only a Vector2 is taken: left and right go to it, bottom and top keep their offsets.
        comp.to = new Vector4(offset.x, offset.y, comp.from.z, comp.from.w);

        // A zero or negative duration jumps straight to the end value and stops the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }

        return comp;
    }
}
