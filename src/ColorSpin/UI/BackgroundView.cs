/*
 * Tints every background image with a colour chosen by level and swaps the sprite on every
 * gradient image by segment. ShowLevel cycles through the palette and stores the chosen colour in
 * the static CurrentColor so other code can read it. ShowSegment applies a gradient by index, or
 * moves on to the gradient after the current one when the index is out of range.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Common.Extensions;

namespace ColorSpin.UI
{
    public sealed class BackgroundView : MonoBehaviour
    {
        public static Color CurrentColor = new Color32(0x54, 0x98, 0x99, 0xFF);

        [SerializeField]
        protected List<Image> backgroundImage;
        [SerializeField]
        protected List<Image> gradientImage;
        [SerializeField]
        protected Color[] backgroundColors;
        [SerializeField]
        protected Sprite[] backgroundGradients;


        public int ShowLevel(uint currentLevel)
        {
            // Levels past the end of the palette wrap around. With 5 colours, level 7 uses index 7
            // % 5 = 2, and level 3 uses index 3.
            var targetColor = currentLevel >= this.backgroundColors.Length ? this.backgroundColors[currentLevel % (uint)this.backgroundColors.Length] : this.backgroundColors[currentLevel];
            this.backgroundImage.ForEach(b => b.color = targetColor);
            BackgroundView.CurrentColor = targetColor;

            // Returns the colour's palette position as the IndexOf extension reports it, not the
            // level number.
            return this.backgroundColors.IndexOf(targetColor);
        }

        public void ShowSegment(int segmentIndex)
        {
            // Any out-of-range index, for example -1, means "next": the sprite after the one on
            // the first gradient image is used, and past the last sprite it wraps back to index 0.
            if (segmentIndex < 0 || segmentIndex >= this.backgroundGradients.Length)
            {
                segmentIndex = this.backgroundGradients.IndexOf(this.gradientImage.FirstOrDefault().sprite) + 1;
                if (segmentIndex  >= this.backgroundGradients.Length)
                {
                    segmentIndex = 0;
                }
            }

            this.gradientImage.ForEach(g => g.sprite = this.backgroundGradients[segmentIndex]);
        }
    }
}
