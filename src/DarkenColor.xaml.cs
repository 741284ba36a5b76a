using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace PhoneApp1
{
    /// <summary>
    /// Static helper that turns a theme colour into a darker opaque colour; the alpha channel of
    /// the input is always dropped and replaced with 255.
    /// </summary>
    public static class DarkenColor
    {
        /// <summary>
        /// Darkens Colours by subtracting varying colors from each RGB value.
        /// </summary>
        /// <param name="ColorNormal">The normal system value of a Theme colour</param>
        /// <returns></returns>
        public static Color Darken(Color ColorNormal)
        {
            Color ColourReturn = Colors.DarkGray;

            int
                i,
                TotalRGB = 0,
                UtilizedRGB = 0; // For taking into account negative values after subtraction, and redistribute the amount to move around.
            // 45 subtraction gives the best value for me of turning the White into DarkGray.
            byte ColourSubtraction = 45;

            byte[]
                byteValues = new byte[3] { ColorNormal.R, ColorNormal.G, ColorNormal.B };

            for (i = 0; i < byteValues.Length; i++)
            {
                // Each channel is lowered by 45 where it can be; any shortfall below zero is
                // collected in UtilizedRGB so the other channels can absorb it later.
                if (byteValues[i] - ColourSubtraction >= 0)
                {
                    byteValues[i] -= ColourSubtraction;
                    // TotalRGB only sums the channels that survived the first subtraction, so
                    // clamped channels add nothing to it.
                    TotalRGB += byteValues[i]; // Used for indicative purposes, to verify if all values dont add up to greater R+G+B.
                }
                else
                {
                    // Example: a channel of 30 falls short by 15, so UtilizedRGB grows by 15 and
                    // the channel is clamped to 0.
                    UtilizedRGB += ColourSubtraction - byteValues[i];
                    byteValues[i] = 0;
                }
            }

            // If there is a chance the darkened colour might end up inflating the value becauses of the 45 Subtraction, take care of it.
            if (UtilizedRGB > 0)
            {
                // If the remaining colour outweighs the excess subtraction, spread the excess over the colours.
                if (UtilizedRGB < TotalRGB)
                {
                    // If the Subtraction going beyond the threshold is more than 2. Fixes the strength of darkness.
                    // OPTIONS: DarkenFactor ( Bigger the factor, lighter the colour), darkenFactorWeights ( As it gets darker, possiblity is reduced for contraction)
                    int
                        DarkenFactor = UtilizedRGB / 2, // It should be lesser than the subtraction if possible or 0, so that it doesnt add. Increasing this value will make it lighter than Dark Gray.
                        darkenFactorWeights = int.MaxValue,
                        weightLocation = 0;

                    // To find the colour with the least weight as precaution
                    for (i = 0; i < byteValues.Length; i++)
                    {
                        // Zero channels are skipped, so this finds the smallest non-zero channel;
                        // if all are zero, weightLocation stays 0.
                        if (byteValues[i] < darkenFactorWeights && byteValues[i] > 0)
                        {
                            darkenFactorWeights = byteValues[i];
                            weightLocation = i;
                        }
                    }

                    // If the least weight is not lesser than the DarkenFactor, remove the DarkenFactor from every non-zero colour
                    if (darkenFactorWeights >= DarkenFactor)
                    {
                        for (i = 0; i < byteValues.Length; i++)
                        {
                            if (byteValues[i] > 0)
                            {
                                // Example: channels 200, 100, 0 with UtilizedRGB 30 give
                                // DarkenFactor 15, so the result is 185, 85, 0.
                                byteValues[i] -= (byte)DarkenFactor;
                            }
                        }
                    }
                    // If the least weight is lesser than the DarkenFactor, remove it
                    else
                    {
                        // Gives the entire weight to the colour that has the least weight. The pie is eaten.
                        UtilizedRGB -= byteValues[weightLocation];
                        // The smallest channel is zeroed and its value is taken off the remaining
                        // shortfall before the rest is spread.
                        byteValues[weightLocation] = 0;

                        // Distribute the remaining weight to the others.
                        // Colours already at zero are skipped.
                        for (i = 0; i < byteValues.Length; i++)
                        {
                            // A non-zero channel too small to absorb the rest makes the whole
                            // result black.
                            if (byteValues[i] > 0 && byteValues[i] >= UtilizedRGB)
                            {
                                byteValues[i] -= (byte)UtilizedRGB;
                            }
                            else if (byteValues[i] > 0)
                            {
                                ColourReturn = Colors.Black; // Give a black. Dont think an acceptable darkened colour is possible.
                                return ColourReturn;
                            }
                        }
                    }
                }
                else
                {
                    // Perform a return at this point to Black.
                    ColourReturn = Colors.Black;
                    // When the shortfall is at least as large as what is left in the surviving
                    // channels, no darker colour is attempted and black is returned.
                    return ColourReturn;
                }
            }

            ColourReturn = Color.FromArgb((byte)255, byteValues[0], byteValues[1], byteValues[2]);
            return ColourReturn;
        }


    }
}
