// Stand-in for the HSBColor utility (a colour as hue, saturation, brightness and alpha, all 0..1):
// conversions to and from Color with the usual HSB (HSV) maths.
using System;
using UnityEngine;

/// <summary>
/// Converts Color to hue, saturation, brightness and alpha and back: brightness is the largest
/// channel, hue a sixth-sector fraction, and ToColor wraps hue into six sectors, giving grey at
/// zero saturation.
/// </summary>
[Serializable]
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float _h, float _s, float _b, float _a)
    {
        this.h = _h;
        this.s = _s;
        this.b = _b;
        this.a = _a;
    }

    public HSBColor(Color _color)
    {
        float max = Math.Max(_color.r, Math.Max(_color.g, _color.b));
        float min = Math.Min(_color.r, Math.Min(_color.g, _color.b));
        float delta = max - min;
        float hue = 0f;
        if (delta > 0f)
        {
            if (max == _color.r)
            {
                hue = (_color.g - _color.b) / delta;
            }
            else if (max == _color.g)
            {
                hue = 2f + (_color.b - _color.r) / delta;
            }
            else
            {
                hue = 4f + (_color.r - _color.g) / delta;
            }
            hue /= 6f;
            if (hue < 0f)
            {
                hue += 1f;
            }
        }
        this.h = hue;
        this.s = max > 0f ? delta / max : 0f;
        this.b = max;
        this.a = _color.a;
    }

    public Color ToColor()
    {
        float v = this.b;
        if (this.s <= 0f)
        {
            return new Color(v, v, v, this.a);
        }
        float sector = (this.h - (float)Math.Floor(this.h)) * 6f;
        int i = (int)Math.Floor(sector);
        float f = sector - i;
        float p = v * (1f - this.s);
        float q = v * (1f - this.s * f);
        float t = v * (1f - this.s * (1f - f));
        switch (i)
        {
            case 0: return new Color(v, t, p, this.a);
            case 1: return new Color(q, v, p, this.a);
            case 2: return new Color(p, v, t, this.a);
            case 3: return new Color(p, q, v, this.a);
            case 4: return new Color(t, p, v, this.a);
            default: return new Color(v, p, q, this.a);
        }
    }
}
