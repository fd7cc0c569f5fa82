using UnityEngine;

/// <summary>
/// A horizontally paged panel: LerpToPage slides the container to a page over a few frames.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
    public int _currentPage;
    public RectTransform _container;
    public float pageWidth = 1080f;
    public float lerpSpeed = 10f;

    bool lerping;
    float lerpTo;

    public void LerpToPage(int page)
    {
        _currentPage = page;
        lerpTo = -page * pageWidth;
        lerping = true;
    }

    void Update()
    {
        if (!lerping)
        {
            return;
        }
        float x = _container.anchoredPosition.x;
        x += (lerpTo - x) * Mathf.Min(1f, lerpSpeed * Time.deltaTime);
        if (Mathf.Abs(lerpTo - x) < 1f)
        {
            x = lerpTo;
            lerping = false;
        }
        _container.anchoredPosition = new Vector2(x, _container.anchoredPosition.y);
    }
}
