/*
 * Pops in the children of each configured block group by scaling them from zero to full size with
 * DOTween. The start times are staggered so that later groups and later children begin later.
 * Because of SetUpdate(true), the tweens run on unscaled time and still play while Time.timeScale
 * is zero.
 */
using UnityEngine;
using DG.Tweening;

namespace ColorSpin.UI
{
    public sealed class AnimatedBlocks : MonoBehaviour
    {
        [SerializeField]
        private Transform[] animatedBlocks;
        [SerializeField]
        private float blocksAnimationDelay = 0.05f;
        [SerializeField]
        private float blocksAnimationDuration = 0.1f;

        public void Show()
        {
            for (int i = 0; i < this.animatedBlocks.Length; i++)
            {
                var blocks = this.animatedBlocks[i];
                for (int y = 0; y < blocks.childCount; y++)
                {
                    var t = blocks.GetChild(y);
                    t.transform.localScale = Vector3.zero;
                    var tween = t.transform.DOScale(Vector3.one, this.blocksAnimationDuration);
                    // The delay grows with both the group index and the child index. With the
                    // default 0.05, child 2 of group 1 waits 0.05 × 1 + 0.05 × 2 = 0.15 s.
                    tween.SetDelay(this.blocksAnimationDelay * i + this.blocksAnimationDelay * y);
                    tween.SetUpdate(true);
                }
            }
        }
    }
}
