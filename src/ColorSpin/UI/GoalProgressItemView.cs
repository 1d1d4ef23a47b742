/*
 * Is one marker in the goal progress arc. GoalProgressView rotates it and tints its sprite white,
 * or in the goal colour as hits come in.
 */
using UnityEngine;

namespace ColorSpin.UI
{
    public sealed class GoalProgressItemView : MonoBehaviour
    {
        #region Serializable Feilds

        [SerializeField]
        public SpriteRenderer itemSprite;

        #endregion

        #region Methods

        public void SetColor(Color targetColor)
        {
            itemSprite.color = targetColor;
        }

        #endregion
    }
}
