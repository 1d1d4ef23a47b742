/*
 * Shows short popup words raised by a Level.CheerfulWords target: Show subscribes to its
 * CheerfulWordCreated event and Hide unsubscribes. Each word fades in at a screen point near its
 * reported world position, stays for showDelay, then fades out and its text is cleared. The tween
 * field holds only the fade-out, so words that arrive while a fade-out runs are dropped.
 */
using UnityEngine;
using Common.GUI;
using UnityEngine.UI;
using Common.Economics;
using DG.Tweening;

namespace ColorSpin.UI
{
    public sealed class CheerfulWordsView : BaseTargetViewer<Level.CheerfulWords>
    {
        [SerializeField]
        private Text wordText;
        [SerializeField]
        private ContentSizeFitter contentSizeFitter;

        [SerializeField]
        private float moveDuration;
        [SerializeField]
        private float showDelay;
        [SerializeField]
        private float offsetDistance = 0.3f;

        [SerializeField]
        private Camera mainCamera;
        [SerializeField]
        private RectTransform mainCanvas;

        private Tweener tween;

        public override void Show(Level.CheerfulWords target)
        {
            base.Show(target);
            Target.CheerfulWordCreated += this.OnCheerfulWordCreated;
        }

        public override void Hide()
        {
            if (Target != null)
            {
                Target.CheerfulWordCreated -= this.OnCheerfulWordCreated;
            }
            base.Hide();
        }


        private void OnCheerfulWordCreated(string word, Color color, Vector3 position)
        {
            // The fade-out tween is stored in OnFadeInComplete and cleared in OnAnimationComplete,
            // so this check covers only that phase.
            if (this.tween != null)
            {
                return;
            }

            // The text starts fully transparent in the word's colour. Its layout is refitted to
            // the new text, and it then fades to full alpha over half of moveDuration.
            color.a = 0;
            this.wordText.color = color;
            this.wordText.text = word;
            this.contentSizeFitter.SetLayoutHorizontal();
            color.a = 1;

            this.wordText.DOColor(color, this.moveDuration/2).SetEase(Ease.Linear).OnComplete(this.OnFadeInComplete);

            // Adding (0 − position) × offsetDistance pulls the point toward the world origin. With
            // 0.3, the point (10, 0, 0) becomes (7, 0, 0).
            Vector3 viewportPosition = mainCamera.WorldToViewportPoint(position + (Vector3.zero - position) * this.offsetDistance);
            // Viewport coordinates run from 0 to 1. Scaling by the canvas size and subtracting
            // half of it measures from the canvas centre: viewport x 0.75 on an 800-wide canvas
            // gives 600 − 400 = 200.
            Vector2 canvasScreenPosition = new Vector2(viewportPosition.x * this.mainCanvas.sizeDelta.x - this.mainCanvas.sizeDelta.x * 0.5f,
                                                        viewportPosition.y * this.mainCanvas.sizeDelta.y - this.mainCanvas.sizeDelta.y * 0.5f);

            this.wordText.rectTransform.anchoredPosition = canvasScreenPosition;
        }

        private void OnFadeInComplete()
        {
            Color color = Color.white;
            color.a = 0;
            // The fade-out targets transparent white, so the hue shifts toward white while the
            // alpha drops.
            this.tween = this.wordText.DOColor(color, this.moveDuration/2).SetEase(Ease.Linear).SetDelay(this.showDelay).OnComplete(this.OnAnimationComplete);
        }

        private void OnAnimationComplete()
        {
            this.tween = null;
            this.wordText.text = string.Empty;
        }

    }
}
