/*
 * Each frame, in edit mode too, keeps this UI element over a world-space target. It projects the
 * target through the main camera to a screen point, then converts that point into the canvas's
 * local space.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FollowTransform : MonoBehaviour {
    public Transform _Target;
    public RectTransform _Canvas;

	void LateUpdate () {
        if (_Target != null && _Canvas != null) {
            RectTransform rect = GetComponent<RectTransform>();

            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, _Target.position);
            Vector2 pos = Vector2.zero;

            // The null camera suits a Screen Space Overlay canvas. If the conversion fails, the
            // element keeps its last position.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_Canvas, screenPos, null, out pos)) {
                rect.anchoredPosition = pos;
            }
        }
    }
}
