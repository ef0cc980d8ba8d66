using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shows one panel of options and scrolls it a mask-height page at a time. Pages are measured from
/// the top of the first option.
/// </summary>
public class OptionsTabMenu : Menu
{
    [HideInInspector]
    public List<OptionContainer> OptionContainers;
    public RectTransform LayoutObject;
    public RectTransform Mask;
    public CustomArrow ArrowUp;
    public CustomArrow ArrowDown;

    private Vector2 _originalPosition;
    private float _pageOffset;
    private float _pageHeight;
    private Dictionary<int, int> m_PageTopElement = new Dictionary<int, int>();
    private int _currentPage = 0;
    private int _maxPage;
    private float _allowScrollTimer = 0f;

    [Header("Animation")]
    public AnimationCurve OpenScaleCurve;

    private bool m_FinishedOpening;
    private bool m_ContainsKeyRebindingOptions = false;
    private Coroutine cycleCoroutine;

    protected override void Awake()
    {
        base.Awake();
        ArrowUp.Image.color = new Color(1, 1, 1, 0);
        ArrowDown.Image.color = new Color(1, 1, 1, 0);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _originalPosition = LayoutObject.anchoredPosition;

        // Get the options
        OptionContainers = GetComponentsInChildren<OptionContainer>().ToList();

        // First throws when the panel has no OptionContainer.
        Default = OptionContainers.First();

        // Set up conditional navigation for the options
        System.Action<int> setConditionalNavigation = (int index) =>
        {
            var optionContainer = OptionContainers.ElementAt(index);

            var navigation = new Navigation();
            navigation.mode = Navigation.Mode.Explicit;
            // Navigation is clamped at both ends, with no wraparound as in the category buttons.
            navigation.selectOnUp = OptionContainers.ElementAt(Mathf.Max(0, index - 1));
            navigation.selectOnDown = OptionContainers.ElementAt(Mathf.Min(OptionContainers.Count - 1, index + 1));

            optionContainer.navigation = navigation;
        };

        for (int i = 0; i < OptionContainers.Count; i++)
        {
            setConditionalNavigation(i);
            OptionContainers[i].enabled = true;
            // Set once and never cleared; only the exact ButtonRebinder type counts.
            if (m_ContainsKeyRebindingOptions == false && OptionContainers[i].GetType() == typeof(ButtonRebinder))
            {
                m_ContainsKeyRebindingOptions = true;
            }
        }

        // Page data is rebuilt in Open, once layout has settled; Update does nothing until
        // m_FinishedOpening is set.
        m_PageTopElement.Clear();
        m_FinishedOpening = false;
    }

    /// <summary>
    /// An option's page comes from the distance between its bottom edge and the top of the first
    /// option. For example, with a page height of 400 and a distance of 850, it is on page 2.
    /// </summary>
    int GetPage(RectTransform optionTransform)
    {
        if (OptionContainers.Count == 0)
        {
            return 0;
        }

        // world corners
        // order = bottom left, top left, top right, bottom right

        // target element = top left
        Vector3[] corners = new Vector3[4];
        OptionContainers.First()._rectTransform.GetWorldCorners(corners);
        float baseValueToCompare = corners[1].y;

        optionTransform.GetWorldCorners(corners);
        float optionValueToCompare = corners[3].y;

        // Layout objects can be stacked, so we need to lock the coordinate.
        float adjustedPosition = Mathf.Abs(baseValueToCompare - optionValueToCompare);
        // Divides by _pageHeight, which stays zero until Open has run.
        return System.Math.Max(0, Mathf.FloorToInt(adjustedPosition / _pageHeight));
    }

    private void ScrollToPosition(Vector2 targetAnchoredPosition)
    {
        if (cycleCoroutine != null)
        {
            StopCoroutine(cycleCoroutine);
        }

        cycleCoroutine = StartCoroutine(CycleAnimation(targetAnchoredPosition));
    }

    IEnumerator CycleAnimation(Vector2 targetAnchoredPosition, float animationLength = .1f)
    {
        float timer = 0;
        float normalizedTime = 0;
        Vector2 oldAnchoredPosition = LayoutObject.anchoredPosition;

        // WaitForEndOfFrame plus the final assignment mean a frame-time overshoot still ends
        // exactly on the target.
        while (timer < animationLength)
        {
            // Clamp
            normalizedTime = Mathf.SmoothStep(0, 1, timer / animationLength);

            // Move
            LayoutObject.anchoredPosition = Vector2.Lerp(oldAnchoredPosition, targetAnchoredPosition, normalizedTime);

            // Add time
            timer += Time.deltaTime;

            // wait until next frame
            yield return new WaitForEndOfFrame();
        }

        // Fail-safe to make sure we always fully reach our destination
        LayoutObject.anchoredPosition = targetAnchoredPosition;
        cycleCoroutine = null;
    }

    public override IEnumerator Open()
    {
        yield return base.Open();

        m_FinishedOpening = true;

        if (OptionContainers.Count > 0)
        {
            Vector3[] corners = new Vector3[4];
            Mask.GetWorldCorners(corners);
            _pageHeight = Mathf.Abs(corners[2].y - corners[0].y);

            // We need to scroll to the first element of this collection
            // Each collection can have a multiplier from 1 to X
            // We can set up what the width and pages are
            // Each page is page height
            RectTransform firstRectTransform = OptionContainers.First()._rectTransform;
            // Page scroll targets are offset by this value, so page 0 rests at the first option's
            // original position.
            _pageOffset = firstRectTransform.anchoredPosition.y;

            // Figure out how many pages we have for navigation
            RectTransform lastRectTransform = OptionContainers.Last()._rectTransform;
            _maxPage = GetPage(lastRectTransform);

            if (cycleCoroutine != null)
            {
                StopCoroutine(cycleCoroutine);
                cycleCoroutine = null;
            }

            // Build out our workflow!
            m_PageTopElement.Clear();

            for (int i = 0; i < OptionContainers.Count; i++)
            {
                int newPage = GetPage(OptionContainers[i]._rectTransform);

                // Records the lowest option index on each page; it becomes the scroll anchor for
                // that page. Pages with no option have no entry and cannot be scrolled to.
                if (!m_PageTopElement.ContainsKey(newPage))
                {
                    m_PageTopElement[newPage] = i;
                }
                else
                {
                    if (m_PageTopElement[newPage] > i)
                    {
                        m_PageTopElement[newPage] = i;
                    }
                }
            }

            // Blocks mouse wheel paging for half a second after opening.
            _allowScrollTimer = .5f;
            UpdateScrollArrows();
        }
    }

    public override IEnumerator Close()
    {
        yield return base.Close();
        // The scroll and its page are reset after closing, so reopening starts at the top.
        LayoutObject.anchoredPosition = _originalPosition;
        _currentPage = 0;
    }

    protected void Update()
    {
        base.Update();

        if (MenuHelpers.GetActiveMenu() != this)
        {
            return;
        }

        if (!IsOpen)
        {
            return;
        }
        _allowScrollTimer = Mathf.Max(_allowScrollTimer - Time.deltaTime, 0);

        if (OptionContainers == null || OptionContainers.Count == 0)
        {
            return;
        }

        if (!m_FinishedOpening)
        {
            return;
        }

        // The algo expects there to be options
        GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

        if (currentSelectedGameObject == null)
        {
            return;
        }

        // The algo expects there to be a selected option
        OptionContainer currentSelectedOptionContainer = currentSelectedGameObject.GetComponent<OptionContainer>();

        if (OptionContainers.IndexOf(currentSelectedOptionContainer) == -1)
        {
            return; // this selectable doesn't belong to us
        }

        int newPage = GetPage(currentSelectedOptionContainer._rectTransform);

        // Keyboard and controller follow the selected option's page. The mouse wheel instead steps
        // one page from the current one, whatever is selected.
        if (!MenuHelpers.IsMouseActive)
        {
            // The default condition of just selecting a new option
            // We're trying to do it correctly in the page, instead of jumping across pages.
            ScrollToPage(newPage);
        }
        else
        {
            if (_allowScrollTimer > 0)
            {
                return;
            }

            // Otherwise the algo is reliant on mouse input
            float verticalScrollAxis = GameInput.GetVerticalScrollAxis(GameInputFilter.MENU);

            if (Mathf.Abs(verticalScrollAxis) < 0.1f)
            {
                return;
            }

            // -1 because we want to scroll in reverse
            int verticalSign = (int)Mathf.Sign(-verticalScrollAxis);
            int potentialNewPageForMouse = _currentPage + verticalSign;

            if (ScrollToPage(potentialNewPageForMouse))
            {
                // Only a successful page change restarts the wheel cooldown.
                _allowScrollTimer = .5f;
            }
        }
    }

    /// <summary>
    /// Scrolls to the designated page.
    /// </summary>
    /// <param name="potentialNewPage"></param>
    /// <returns>If true, it was a new page. Otherwise it was the same page.</returns>
    private bool ScrollToPage(int potentialNewPage)
    {
        if (!m_PageTopElement.ContainsKey(potentialNewPage))
        {
            return false; // can't go here
        }

        // Find the option we're trying to evaluate
        int optionIndex = m_PageTopElement[potentialNewPage];

        if (_currentPage != potentialNewPage)
        {
            _currentPage = potentialNewPage;
            ScrollToPosition(new Vector2(0, -OptionContainers[optionIndex]._rectTransform.anchoredPosition.y + _pageOffset));
            UpdateScrollArrows();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ScrollToNextPage()
    {
        int potentialNewPage = System.Math.Min(_maxPage, _currentPage + 1);
        ScrollToPage(potentialNewPage);
    }

    public void ScrollToPreviousPage()
    {
        int potentialNewPage = System.Math.Max(0, _currentPage - 1);
        ScrollToPage(potentialNewPage);
    }

    private void UpdateScrollArrows()
    {
        if (ArrowUp.Image == null || ArrowDown.Image == null)
        {
            return;
        }

        ArrowUp.Image.color = new Color(1, 1, 1, _currentPage == 0 ? 0 : 1);
        // If _maxPage is 0, both arrows stay hidden.
        ArrowDown.Image.color = new Color(1, 1, 1, _currentPage == _maxPage ? 0 : 1);
    }

    public override void OpenCloseAnimation(float progress)
    {
        float scale = OpenScaleCurve.Evaluate(progress);

        rectTransform.localScale = Vector2.one * scale;
    }

    public override void OnOpen(Menu previousMenu)
    {
        base.OnOpen(previousMenu);
    }

    public override void OnClose(Menu nextMenu)
    {
        base.OnClose(nextMenu);
        // Bindings are saved whenever a tab closes, even if nothing was rebound.
        GameInput.Instance?.Save();
    }
}
