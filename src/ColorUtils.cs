/*
 * Converts between Unity RGB colors and HSV values, with hue as a fraction of a full turn.
 * RGBToHSV finds the largest channel and passes it, with a sector offset, to a shared helper.
 * HSVToRGB scales hue back into six sectors and assigns the channels for each sector.
 */
using UnityEngine;

public static class ColorUtils
{
    //r,g,b values are from 0 to 1
    //h = [0,360], s = [0,1], v = [0,1]
    //	if s == 0, then h = 0 (undefined)
    public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
    {

        // Only a strictly largest blue takes this branch; ties fall through, so an all-equal gray
        // reaches the red branch and gets H = 0.
        if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r)
        {
            //If Blue is max
            RGBToHSVHelper(4f, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
        }
        else if (rgbColor.g > rgbColor.r)
        {
            //If green is max
            RGBToHSVHelper(2f, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
        }
        else
        {
            //If red is max
            RGBToHSVHelper(0f, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
        }
    }

    /// <summary>
    /// Offset is where the sector starts, in sixths of a turn. The other two channels are passed in
    /// the order that gives the correct sign; for magenta (1,0,1) the red branch gives -1, then
    /// -1/6, wrapped to 5/6.
    /// </summary>
    static private void RGBToHSVHelper(float offset, float dominantcolor, float colorone, float colortwo, out float H, out float S, out float V)
    {
        V = dominantcolor;
        if (V != 0f)
        {
            float min;
            if (colorone > colortwo)
            {
                min = colortwo;
            }
            else
            {
                min = colorone;
            }

            float delta = V - min;

            if (delta != 0)
            {
                S = delta / V;
                H = offset + (colorone - colortwo) / delta;
            }
            else
            {
                S = 0f;
                H = offset + (colorone - colortwo);
            }
            // After this division the hue lies in [0,1), not in degrees.
            H = H / 6f;
            if (H < 0)
            {
                H = H + 1f;
            }
        }
        else
        {
            S = 0f;
            H = 0f;
        }
    }

    //http://en.wikipedia.org/wiki/HSL_and_HSV#From_HSV
    //H from 0 to 1, s from 0 to 1, value from 0 to 1
    public static Color HSVToRGB(float H, float S, float V)
    {
        Color c = Color.white;

        if (S == 0)//HSV from 0 to 1
        {
            c.r = V;
            c.g = V;
            c.b = V;
        }
        else if (V == 0)
        {
            c.r = 0;
            c.g = 0;
            c.b = 0;
        }
        else
        {
            c.r = 0;
            c.g = 0;
            c.b = 0;

            // For H = 0.5, i is 3 and fraction is 0, so case 3 gives cyan: r = p, g = V, b = V.
            float tempHue = H * 6f;

            int i = (int)Mathf.Floor(tempHue);
            float fraction = tempHue - i;
            float p = V * (1f - S);
            float q = V * (1f - S * fraction);
            float t = V * (1f - S * (1f - fraction));

            switch (i)
            {
                // Cases -1 and 6 handle a hue just below 0 or exactly 1; any other i leaves black.
                case -1: c.r = V; c.g = p; c.b = q; break;
                case 0: c.r = V; c.g = t; c.b = p; break;
                case 1: c.r = q; c.g = V; c.b = p; break;
                case 2: c.r = p; c.g = V; c.b = t; break;
                case 3: c.r = p; c.g = q; c.b = V; break;
                case 4: c.r = t; c.g = p; c.b = V; break;
                case 5: c.r = V; c.g = p; c.b = q; break;
                case 6: c.r = V; c.g = t; c.b = p; break;
            }

            // Clamping keeps each channel in 0..1 when S or V is out of range; alpha stays 1 from
            // Color.white.
            c.r = Mathf.Clamp(c.r, 0f, 1f);
            c.g = Mathf.Clamp(c.g, 0f, 1f);
            c.b = Mathf.Clamp(c.b, 0f, 1f);
        }
        return c;
    }
}
