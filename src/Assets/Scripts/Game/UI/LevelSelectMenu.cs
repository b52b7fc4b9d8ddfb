/*
 * Splits the game's levels into pages of buttons in a grid. Show fits as many columns as the grid
 * width allows, uses three rows, counts the pages and spawns the first page. A coroutine creates
 * the buttons one at a time, and ClearLevelButtons stops it before destroying the grid's children.
 * NextPage and PrevPage only move the page index and fire animator triggers. Rebuilding the
 * buttons needs a separate ClearLevelButtons and CreateLevelButtons call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectMenu : MonoBehaviour {
    [SerializeField]
    private GridLayoutGroup _Grid;
    [SerializeField]
    private GameObject _LevelButtonPrefab;
    [SerializeField]
    private Button _PreviousPageButton;
    [SerializeField]
    private Button _NextPageButton;

    private int _CurrentPage;
    private int _MaxCountPerPage;
    private int _PageCount;

    void Start() {
    }

    void Update() {
    }

    public void Show() {
        float width = _Grid.GetComponent<RectTransform>().rect.width;
        // Adding one spacing counts whole cells, since n cells have only n-1 gaps. Example: width
        // 500, padding 10+10, spacing 20, cell 100 gives (500-20+20)/120 = 4.16, truncated to 4
        // columns.
        int countPerRow = (int)((width -
            _Grid.padding.left - _Grid.padding.right +
            _Grid.spacing.x) /
            (_Grid.cellSize.x + _Grid.spacing.x));

        int rowCount = 3;
        _MaxCountPerPage = countPerRow * rowCount;

        // Integer ceiling division: 13 levels at 12 per page gives (13+11)/12 = 2 pages.
        _PageCount = (MetaGame.Instance.LevelCount + _MaxCountPerPage - 1) / _MaxCountPerPage;
        _CurrentPage = 0;
        ClearLevelButtons();
        CreateLevelButtons();

        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide() {
        ClearLevelButtons();
        GetComponent<Animator>().SetBool("Visible", false);
        UpdatePageButtons();
    }

    public void NextPage() {
        if (_CurrentPage < _PageCount - 1) {
            _CurrentPage++;
            GetComponent<Animator>().SetTrigger("NextPage");
        }
    }

    public void PrevPage() {
        if (_CurrentPage > 0) {
            _CurrentPage--;
            GetComponent<Animator>().SetTrigger("PrevPage");
        }
    }

    public void ClearLevelButtons() {
        // Stopping the creation coroutine first keeps a half-built page from adding buttons after
        // the grid is cleared. Destroy is deferred to the end of the frame, so childCount stays
        // fixed during the loop and indexing by i reaches every child.
        StopAllCoroutines();
        for (int i = 0; i < _Grid.transform.childCount; i++) {
            Transform child = _Grid.transform.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    public void CreateLevelButtons() {
        StartCoroutine(CreateLevelButtonsCr());
        UpdatePageButtons();
    }

    private IEnumerator CreateLevelButtonsCr() { 
        // Level indices for the current page, clipped at the level count. Example: page 1 with 12
        // per page and 20 levels covers 12 to 19.
        int startIndex = _CurrentPage * _MaxCountPerPage;
        int endIndex = Mathf.Min((_CurrentPage + 1) * _MaxCountPerPage, MetaGame.Instance.LevelCount);

        for (int i = startIndex; i < endIndex; i++) {
            GameObject imageObj = Instantiate(_LevelButtonPrefab, Vector3.zero, Quaternion.identity, _Grid.transform);
            LevelSelectImage levelSelectImage = imageObj.GetComponent<LevelSelectImage>();

            levelSelectImage.Level = MetaGame.Instance.GetLevel(i);
            // The 0.02 s pause makes the buttons appear one after another, not all in one frame.
            yield return new WaitForSeconds(0.02f);
        }
    }

    private void UpdatePageButtons() {
        if (_CurrentPage == 0) {
            _PreviousPageButton.interactable = false;
        } else {
            _PreviousPageButton.interactable = true;
        }

        // With a single page, both checks match and both page buttons are disabled.
        if (_CurrentPage == _PageCount - 1) {
            _NextPageButton.interactable = false;
        } else {
            _NextPageButton.interactable = true;
        }
    }
}
