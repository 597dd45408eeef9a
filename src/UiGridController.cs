/*
 * Works out how many grid cells fit in this rect and in its parent's rect, and turns a 1-based
 * item id into a normalized scroll position for a parent ScrollRect. CalculateData runs when the
 * rect's size changes while the object is active. On its first run it marks the controller ready
 * and applies any scroll request that SetParentScrollPositionQueued queued earlier, while requests
 * made after that are applied at once.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(GridLayoutGroup))]
public class UiGridController : MonoBehaviour{
  RectTransform rectTransform;
  GridLayoutGroup gridLayout;
  bool flagReady, flagQueue;
  int rows, columns, visibleColumns, visibleRows;
  float rowNormalizedUnit, columnNormalizedUnit;
  ScrollRect parentScrollRect;
  ScrollDir parentScrollRectDir;
  int parentScrollRectPosId;

  void Awake(){
    rectTransform = GetComponent<RectTransform>();
    gridLayout = GetComponent<GridLayoutGroup>();
  }

  void OnRectTransformDimensionsChange(){
    CalculateData();
  }

  public bool IsReady(){
    return flagReady;
  }

  /// <summary>
  /// The target is stored in both branches, so a queued request uses whatever was passed last.
  /// </summary>
  public void SetParentScrollPositionQueued(ScrollRect sc, ScrollDir dir, int id){
    parentScrollRect = sc;
    parentScrollRectDir = dir;
    parentScrollRectPosId = id;

    if (flagReady) {
      ApplyParentScrollPosition();
    } else {
      flagQueue = true;
    }
  }

  public int GetColumnFromId(int id){
    int result = 0;

    if (rows > 0) {
      // Ids count from 1: with 3 rows, ids 1 to 3 give column 1, id 4 gives column 2, and id 0
      // gives 0.
      result = Mathf.CeilToInt(id / (float) rows);
    }

    return result;
  }

  public int GetRowFromId(int id){
    int result = 0;
    if (columns > 0){
      result = Mathf.CeilToInt(id / (float) columns);
    }
    return result;
  }

  public float GetHorizontalNormalizedPosition(int id){
    int column = GetColumnFromId(id);
    float result = 0f;
    if (columns > 0 && column > 0) {
      // Columns past the last full view pin the scroll to the right end: with 10 columns and 4
      // visible, columns 7 and above give 1, while column 3 gives 2/6.
      if (column > columns - visibleColumns) {
        result = 1f;
      } else {
        result = (column - 1) * columnNormalizedUnit;
      }
    }

    return result;
  }

  public float GetVerticalNormalizedPosition(int id){
    int row = GetRowFromId(id);
    // Vertical runs the other way, with 1 at the top, so zero rows or id 0 leaves the scroll at
    // the top.
    float result = 1f;
    if (rows > 0 && row > 0) {
      if (row > rows - visibleRows) {
        result = 0f;
      } else {
        result = 1f - (row - 1) * rowNormalizedUnit;
      }
    }

    return result;
  }

  private void CalculateData(){
    if (isActiveAndEnabled)  {
      flagReady = true;
      float realtiveWidth = rectTransform.rect.width - (gridLayout.padding.left + gridLayout.padding.right);
      float relativeHeigth = rectTransform.rect.height - (gridLayout.padding.top + gridLayout.padding.bottom);


      // Adding one spacing makes n cells and n-1 gaps divide evenly: 3 cells of 100 with spacing
      // 10 in a width of 320 give (320+10)/110 = 3.
      columns = Mathf.RoundToInt((realtiveWidth + gridLayout.spacing.x) / (gridLayout.cellSize.x + gridLayout.spacing.x));
      rows = Mathf.RoundToInt( (relativeHeigth + gridLayout.spacing.y) / (gridLayout.cellSize.y + gridLayout.spacing.y) );

      // Parent rect
      RectTransform parentRect = transform.parent.GetComponent<RectTransform>();
      visibleColumns = Mathf.RoundToInt((parentRect.rect.width + gridLayout.spacing.x) / (gridLayout.cellSize.x + gridLayout.spacing.x));
      visibleRows = Mathf.RoundToInt( (parentRect.rect.height + gridLayout.spacing.y) / (gridLayout.cellSize.y + gridLayout.spacing.y) );
      if (visibleColumns > columns) {
        visibleColumns = columns;
      }
      if (visibleRows > rows) {
        visibleRows = rows;
      }
      columnNormalizedUnit = 1f / (columns - visibleColumns);
      rowNormalizedUnit = 1f / (rows - visibleRows);

      if (flagQueue){
        flagQueue = false;
        ApplyParentScrollPosition();
      }
    }
  }

  void ApplyParentScrollPosition(){
    if (parentScrollRectDir == ScrollDir.V) {
      parentScrollRect.verticalNormalizedPosition = GetVerticalNormalizedPosition(parentScrollRectPosId);
    } else {
      parentScrollRect.horizontalNormalizedPosition = GetHorizontalNormalizedPosition(parentScrollRectPosId);
    }
  }

  public enum ScrollDir { V, H};
}
