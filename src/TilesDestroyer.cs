/*
 * Finds which board items a match or a chain of special tiles should damage, calls their damage
 * methods, and tracks when every damage report has come back. StartDestroyAnimation and
 * PrepareDestroySequence both feed items through AddToDamageList. It fills three lists (plain
 * damage, centers, near neighbours), follows line-clearing tiles recursively and raises
 * _tilesToDestroy once per expected report. Damage calls pass this instance, and
 * OnSingleTileDamaged counts the reports, clears board cells and queues pooled items; when the
 * count equals the expectation, it releases them and runs the stored callback. In sequence mode,
 * PrepareDestroySequence must run before DestroySequence or DamageItemInSequence, and only
 * EndDamageSequence clears the animation flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TilesDestroyer
{
    /// <summary>
    /// These hold the arrays passed to the constructor, not copies, so nulling a cell here is seen
    /// by every other holder of the same arrays.
    /// </summary>
    private BaseItem[,] _mainField;
    private BaseItem[,] _backField;

    private TilePoolController _poolController;
    private FieldController _fieldController;

    /// <summary>
    /// Number of damage reports expected for the current batch. It grows in AddToDamageList,
    /// AddBackField and near-neighbour collection, and is reset to zero at the start of each batch.
    /// </summary>
    private int _tilesToDestroy;
    /// <summary>
    /// Reports received so far. The batch completes only when this equals _tilesToDestroy.
    /// </summary>
    private int _destroyedTiles;
    private System.Action _callback;
    private bool _isAnimated;
    /// <summary>
    /// Pooled items waiting to go back to the pool. It is replaced by a new list at each batch
    /// start and released all at once when the batch completes.
    /// </summary>
    private List<BaseItem> itemToRelease;

    /// <summary>
    /// While true, completing a batch leaves _isAnimated set. Only PrepareDestroySequence sets it
    /// and only EndDamageSequence clears it; StartDestroyAnimation leaves it as it was.
    /// </summary>
    private bool _sequenceMode;
    private List<ItemSequenceData> _sequenceDataList;


    public TilesDestroyer(FieldController fieldController, BaseItem[,] mainField, BaseItem[,] backField)
    {
        _mainField = mainField;
        _backField = backField;

        // The pool controller is read from the field controller once, so fieldController must not
        // be null.
        _poolController = fieldController.PoolController;
        _fieldController = fieldController;
    }

    /// <summary>
    /// Builds one ItemSequenceData per item without damaging anything yet. The whole expected
    /// report count for all entries goes into _tilesToDestroy now, so the callback fires only after
    /// every entry has been damaged and has reported.
    /// </summary>
    public void PrepareDestroySequence(List<BaseItem> itemsList, System.Action onDestroyAnimationEnds)
    {
        _isAnimated = true;
        _callback = onDestroyAnimationEnds;
        _destroyedTiles = 0;
        _tilesToDestroy = 0;
        _sequenceDataList = new List<ItemSequenceData>();
        itemToRelease = new List<BaseItem>();
        _sequenceMode = true;

        List<BaseItem> centerList = new List<BaseItem>();
        List<BaseItem> damageList = new List<BaseItem>();
        List<BaseItem> nearList = new List<BaseItem>();

        //перебираем все предметы которые нужно уничтожить
        foreach (BaseItem item in itemsList)
        {
            //запоминаем количество предметов в листах до добавления текущего

            int damageCountBeforeAdd = damageList.Count;
            int centerCountBeforeAdd = centerList.Count;
            int nearCountBeforeAdd = nearList.Count;

            //добавляем 

            AddToDamageList(item, damageList, centerList, nearList, false, false);

            //создаем обьект который описывает все до чего дотянулся главный предмет
            ItemSequenceData itemData = new ItemSequenceData();

            //описание главного предмета
            itemData.MainItem = item;

            //листы с обьектами конкретно для главного
            itemData.DamageList = new List<BaseItem>();
            // Top-level and recursive calls to AddToDamageList both pass false for asCenter and
            // getNear, so in sequence mode only damageList grows and these center and near slices
            // stay empty.
            itemData.CenterList = new List<BaseItem>();
            itemData.NearList = new List<BaseItem>();

            //добавляем новые обьекты в каждый лист
            for (int i = damageCountBeforeAdd; i < damageList.Count; i++)
            {
                // The slice covers only what this item's call appended. Because the shared lists
                // make AddToDamageList skip items already present, an item reached by an earlier
                // main item is not repeated in a later entry.
                itemData.DamageList.Add(damageList[i]);
            }
            for (int i = centerCountBeforeAdd; i < centerList.Count; i++)
            {
                itemData.CenterList.Add(centerList[i]);
            }
            for (int i = nearCountBeforeAdd; i < nearList.Count; i++)
            {
                itemData.NearList.Add(nearList[i]);
            }

            //добавляем все что получилось в общий лист
            _sequenceDataList.Add(itemData);
        }
    }

    /// <summary>
    /// Damages every prepared entry in list order, each with its damage list, then centers, then
    /// near items. PrepareDestroySequence must have run first, or _sequenceDataList is null. An
    /// entry damaged here should not also be damaged through DamageItemInSequence, because the
    /// expected count allows one report per listed item.
    /// </summary>
    public void DestroySequence()
    {
        foreach (ItemSequenceData itemData in _sequenceDataList)
        {
            foreach (BaseItem item in itemData.DamageList)
            {
                item.Damage(this);
            }

            foreach (BaseItem item in itemData.CenterList)
            {
                item.DamageAsCenter(this);
            }
            foreach (BaseItem item in itemData.NearList)
            {
                item.DamageAsNearItem(this);
            }
        }
    }

    /// <summary>
    /// Damages the lists of each entry whose MainItem is the given item, compared with ==. An item
    /// that is no entry's MainItem causes nothing. Duplicates in the prepared list give several
    /// matching entries, and all of them are damaged.
    /// </summary>
    public void DamageItemInSequence (BaseItem itemInSequence)
    {
        foreach (ItemSequenceData itemData in _sequenceDataList)
        {
            //ищем предмет который спроецирован на обьекте в последовательности
            if(itemInSequence == itemData.MainItem)
            {
                foreach (BaseItem item in itemData.DamageList)
                {
                    item.Damage(this);
                }

                foreach (BaseItem item in itemData.CenterList)
                {
                    item.DamageAsCenter(this);
                }
                foreach (BaseItem item in itemData.NearList)
                {
                    item.DamageAsNearItem(this);
                }
            }
        }
    }



    /// <summary>
    /// This is the only place that clears the flags in sequence mode, because OnSingleTileDamaged
    /// leaves _isAnimated set while _sequenceMode is true.
    /// </summary>
    public void EndDamageSequence()
    {
        _isAnimated = false;
        _sequenceMode = false;
    }

    /// <summary>
    /// Gathers every item hit by the current matches into the shared lists, then damages them at
    /// once. The expected count is reset first, so the callback can run as soon as the last report
    /// arrives.
    /// </summary>
    public void StartDestroyAnimation(ComboInfoContainer comboInfoContainer, System.Action onDestroyAnimationEnds)
    {
        _isAnimated = true;
        _destroyedTiles = 0;
        _tilesToDestroy = 0;
        _callback = onDestroyAnimationEnds;

        List<BaseItem> centerList = new List<BaseItem>();
        List<BaseItem> damageList = new List<BaseItem>();
        List<BaseItem> nearList = new List<BaseItem>();
        itemToRelease = new List<BaseItem>();

        // Same-color combos pass getNear false, so their neighbours are not collected as near
        // items.
        foreach (CombinationInfo info in comboInfoContainer.SameColor)
        {
            AddToDamageList(info.Center, damageList, centerList, nearList, false, false);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damageList, centerList, nearList, false, false);
            }
        }

        foreach (CombinationInfo info in comboInfoContainer.Simple)
        {
            AddToDamageList(info.Center, damageList, centerList, nearList, false,true);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damageList, centerList, nearList, false, true);
            }
        }

        foreach (CombinationInfo info in comboInfoContainer.LongHorizontal)
        {
            // The center is added as a center before ChangeSuperType runs, so the super-type
            // switch in AddToDamageList sees the tile as it was before this call. Centers in these
            // four groups must be Tile, or the cast gives null and the call throws.
            AddToDamageList(info.Center, damageList, centerList, nearList, true, true);
            (info.Center as Tile).ChangeSuperType(FigureType.LongHorizontal);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damageList, centerList, nearList, false, true);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.LongVertical)
        {
            AddToDamageList(info.Center, damageList, centerList, nearList, true, true);
            (info.Center as Tile).ChangeSuperType(FigureType.LongVertical);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damageList, centerList, nearList, false, true);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.SuperLong)
        {
            AddToDamageList(info.Center, damageList, centerList, nearList,true, true);
            (info.Center as Tile).ChangeSuperType(FigureType.SuperLong);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damageList, centerList, nearList, false, true);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.Crosses)
        {
            AddToDamageList(info.Center, damageList, centerList, nearList, true, true);
            (info.Center as Tile).ChangeSuperType(FigureType.Cross);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damageList, centerList, nearList, false, true);
            }
        }

        // Double combos add their center as a plain item, not as a center.
        foreach (CombinationInfo info in comboInfoContainer.Double)
        {
            AddToDamageList(info.Center, damageList, centerList, nearList, false, true);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damageList, centerList, nearList, false, true);
            }
        }

        foreach (BaseItem item in comboInfoContainer.BottomItems)
        {
            AddToDamageList(item, damageList, centerList, nearList, false, true);
        }

        // Damage runs in three passes: plain items, then centers, then near items. An item that is
        // in both a plain list and the center list is damaged in both passes.
        foreach (BaseItem item in damageList)
        {
            item.Damage(this);
        }

        foreach (BaseItem item in centerList)
        {
            item.DamageAsCenter(this);
        }

        foreach (BaseItem item in nearList)
        {
            item.DamageAsNearItem(this);
        }
    }

    /// <summary>
    /// Collects takeable items in column I, from the center J up to the last index and then from
    /// J-1 down to 0, so the center cell is examined once. Returns items added, including any added
    /// by GetRandomColorItems. For example, with center J=3 and a WormFly at J=5, the upward pass
    /// checks 3 and 4, and the downward pass checks 2, 1 and 0.
    /// </summary>
    public int GetVerticalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isRockCalc = true)
    {
        int runCount = 0;
        for (int j = centerCoords.J; j < Constants.FIELD_SIZE; j++)
        {
            // When isRockCalc is true, a WormFly ends the scan in this direction, and cells past
            // it are never examined.
            if (isRockCalc && _mainField[centerCoords.I, j] != null && _mainField[centerCoords.I, j].Type == ItemType.WormFly)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[centerCoords.I, j]))
            {
                listToAdd.Add(_mainField[centerCoords.I, j]);
                // A taken SuperLongTile that can damage the back field also pulls in the items
                // from GetRandomColorItems, and their count is added to the result.
                if (_mainField[centerCoords.I, j].Type == ItemType.SuperLongTile && ((Tile) _mainField[centerCoords.I, j]).IsCanDamageBackField())
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
        }
        // Starting at J-1 keeps the center cell from being added a second time.
        for (int j = centerCoords.J - 1; j >= 0; j--)
        {
            if (isRockCalc && _mainField[centerCoords.I, j] != null && _mainField[centerCoords.I, j].Type == ItemType.WormFly)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[centerCoords.I, j]))
            {
                listToAdd.Add(_mainField[centerCoords.I, j]);
                if (_mainField[centerCoords.I, j].Type == ItemType.SuperLongTile && ((Tile)_mainField[centerCoords.I, j]).IsCanDamageBackField())
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
        }
        return runCount;
    }

    /// <summary>
    /// Same scan as GetVerticalAndRun along row J, varying I. Here, any taken SuperLongTile
    /// triggers GetRandomColorItems without the IsCanDamageBackField check.
    /// </summary>
    public int GetHorizontalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isRockCalc = true)
    {
        int runCount = 0;
        for (int i = centerCoords.I; i < Constants.FIELD_SIZE; i++)
        {
            if (isRockCalc && _mainField[i, centerCoords.J] != null && _mainField[i, centerCoords.J].Type == ItemType.WormFly)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, centerCoords.J]))
            {
                listToAdd.Add(_mainField[i, centerCoords.J]);
                if (_mainField[i, centerCoords.J].Type == ItemType.SuperLongTile)
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
        }
        for (int i = centerCoords.I - 1; i >= 0; i--)
        {
            if (isRockCalc && _mainField[i, centerCoords.J] != null && _mainField[i, centerCoords.J].Type == ItemType.WormFly)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, centerCoords.J]))
            {
                listToAdd.Add(_mainField[i, centerCoords.J]);
                if (_mainField[i, centerCoords.J].Type == ItemType.SuperLongTile)
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
        }
        return runCount;
    }

    /// <summary>
    /// Walks the four diagonals from the center until an index leaves the board, with no WormFly
    /// stop. Each pass starts at index 0, so the center cell is examined in all four passes and, if
    /// takeable, is added four times and counted four times.
    /// </summary>
    public int GetDiagonalsAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd)
    {
        int iCoord;
        int jCoord;
        int runCount = 0;
        int index = 0;
        while (true)
        {
            iCoord = centerCoords.I + index;
            jCoord = centerCoords.J + index;
            if (iCoord >= Constants.FIELD_SIZE || jCoord >= Constants.FIELD_SIZE)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[iCoord, jCoord]))
            {
                listToAdd.Add(_mainField[iCoord, jCoord]);
                if (_mainField[iCoord, jCoord].Type == ItemType.SuperLongTile)
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
            index++;
        }
        index = 0;
        while (true)
        {
            iCoord = centerCoords.I - index;
            jCoord = centerCoords.J - index;
            if (iCoord < 0 || jCoord < 0)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[iCoord, jCoord]))
            {
                listToAdd.Add(_mainField[iCoord, jCoord]);
                if (_mainField[iCoord, jCoord].Type == ItemType.SuperLongTile)
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
            index++;
        }
        index = 0;
        while (true)
        {
            iCoord = centerCoords.I + index;
            jCoord = centerCoords.J - index;
            if (iCoord >= Constants.FIELD_SIZE || jCoord < 0)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[iCoord, jCoord]))
            {
                listToAdd.Add(_mainField[iCoord, jCoord]);
                if (_mainField[iCoord, jCoord].Type == ItemType.SuperLongTile)
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
            index++;
        }
        index = 0;
        while (true)
        {
            iCoord = centerCoords.I - index;
            jCoord = centerCoords.J + index;
            if (iCoord < 0 || jCoord >= Constants.FIELD_SIZE)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[iCoord, jCoord]))
            {
                listToAdd.Add(_mainField[iCoord, jCoord]);
                if (_mainField[iCoord, jCoord].Type == ItemType.SuperLongTile)
                {
                    runCount += _fieldController.GetRandomColorItems(listToAdd);
                }
                runCount++;
            }
            index++;
        }
        return runCount;
    }

    /// <summary>
    /// Checks the four orthogonal neighbours and returns how many were added. AddToDamageList adds
    /// that number to _tilesToDestroy.
    /// </summary>
    public int GetLittleCross(ItemCoords centerCoords, List<BaseItem> listToAdd)
    {
        int additionalCount = 0;

        // up
        additionalCount += GetItemWithDelta(centerCoords, 1, 0, listToAdd);

        // down
        additionalCount += GetItemWithDelta(centerCoords, -1, 0, listToAdd);

        // right
        additionalCount += GetItemWithDelta(centerCoords, 0, 1, listToAdd);

        // left
        additionalCount += GetItemWithDelta(centerCoords, 0, -1, listToAdd);

        return additionalCount;
    }

    /// <summary>
    /// Like GetLittleCross, but it takes any SelectableItem neighbour, skips the net and locust
    /// check, and returns no count.
    /// </summary>
    public void GetLittleCrossTile(ItemCoords centerCoords, List<SelectableItem> listToAdd)
    {
        // up
        GetItemWithDeltaFish(centerCoords, 1, 0, listToAdd);

        // down
        GetItemWithDeltaFish(centerCoords, -1, 0, listToAdd);

        // right
        GetItemWithDeltaFish(centerCoords, 0, 1, listToAdd);

        // left
        GetItemWithDeltaFish(centerCoords, 0, -1, listToAdd);
    }

    /// <summary>
    /// Adds at most one neighbour and returns 1 or 0. The kinds accepted here are narrower than
    /// IsCanTakeInLine: no SuperLongTile, net-held or upper-locked items.
    /// </summary>
    private int GetItemWithDelta(ItemCoords center, int iDelta, int jDelta, List<BaseItem> listToAdd)
    {
        int i = center.I + iDelta;
        int j = center.J + jDelta;

        int additionalCount = 0;
        Tile centerTile = _mainField[center.I, center.J] as Tile;

        if(centerTile != null)
        {
            // A center tile on a net or locust contributes no neighbours at all, whatever
            // surrounds it.
            if(centerTile.IsOnNet() || centerTile.IsOnLocust())
            {
                return additionalCount;
            }
        }

        // The bounds check comes first, so offsets past an edge, such as I=0 with iDelta -1, are
        // skipped before the array is read.
        if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE
            && _mainField[i, j] != null
            && (IsFish(_mainField[i, j].Type)
            || IsMole(_mainField[i, j].Type) || IsCannon(_mainField[i, j].Type)
            || IsBottomOnRoot(_mainField[i, j]) || IsCabbage(_mainField[i, j].Type)
            || IsBottomInUpperBlock(_mainField[i, j]) || IsBottomOnSpread(_mainField[i, j])))
        {
            listToAdd.Add(_mainField[i, j]);
            additionalCount++;
        }
        return additionalCount;
    }

    /// <summary>
    /// Adds the neighbour at the given offset when it is on the board and is a SelectableItem.
    /// </summary>
    private void GetItemWithDeltaFish(ItemCoords center, int iDelta, int jDelta, List<SelectableItem> listToAdd)
    {
        int i = center.I + iDelta;
        int j = center.J + jDelta;
        if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE && _mainField[i, j] != null && _mainField[i, j] is SelectableItem)
        {
            listToAdd.Add(_mainField[i, j] as SelectableItem);
        }
    }

    /// <summary>
    /// Defines which cells line scans may take: fish-range types, SuperLongTile, mole, cannon,
    /// cabbage, or a bottom item in any of the five listed states. Null cells are never taken.
    /// </summary>
    public bool IsCanTakeInLine(BaseItem item)
    {
        return item != null
            && (IsFish(item.Type) || item.Type == ItemType.SuperLongTile
            || IsMole(item.Type) || IsCannon(item.Type)
            || IsBottomOnNet(item) || IsBottomOnRoot(item) || IsBottomUpperLocked(item)
            || IsCabbage(item.Type)  || IsBottomOnSpread(item) || IsBottomInUpperBlock (item));
    }

    /// <summary>
    /// Relies on the declaration order of ItemType: every value from BombAndDestroyColor through
    /// RedFish counts. Reordering or inserting enum values changes this result.
    /// </summary>
    private bool IsFish(ItemType type)
    {
        return (type >= ItemType.BombAndDestroyColor
            && type <= ItemType.RedFish);
    }

    private bool IsMole(ItemType type)
    {
        return (type == ItemType.Mole);
    }

    private bool IsCannon(ItemType type)
    {
        return (type == ItemType.Cannon);
    }

    private bool IsCabbage(ItemType type)
    {
        return (type == ItemType.Cabbage);
    }

    /// <summary>
    /// This and the next four helpers return false for anything that is not a BottomItem and
    /// otherwise return that item's own state check.
    /// </summary>
    public bool IsBottomOnNet(BaseItem item)
    {
        if (item is BottomItem && (item as BottomItem).IsOnNet())
        {
            return true;
        }
        return false;
    }
    public bool IsBottomOnRoot(BaseItem item)
    {
        if (item is BottomItem && (item as BottomItem).IsOnRoot())
        {
            return true;
        }
        return false;
    }

    public bool IsBottomUpperLocked(BaseItem item)
    {
        if (item is BottomItem && (item as BottomItem).IsUpperLocked())
        {
            return true;
        }
        return false;
    }
    public bool IsBottomOnSpread(BaseItem item)
    {
        if (item is BottomItem && (item as BottomItem).IsOnSpread())
        {
            return true;
        }
        return false;
    }

    public bool IsBottomInUpperBlock (BaseItem item)
    {
        if (item is BottomItem && (item as BottomItem).IsInUpperBlock())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The fish range plus SuperLongTile. OnSingleTileDamaged uses this to pick items that are
    /// cleared from the main field and returned to the pool.
    /// </summary>
    private bool IsFishOrRun(ItemType type)
    {
        return (type >= ItemType.BombAndDestroyColor
            && type <= ItemType.RedFish) || type == ItemType.SuperLongTile;
    }

    /// <summary>
    /// Adds an item to the plain or center list, counts one expected report for it, and then, for
    /// tiles, follows its line effect, its neighbours and the back cell under it. Centers are added
    /// without a duplicate check, while plain items already in either list are skipped.
    /// </summary>
    private void AddToDamageList(BaseItem item, List<BaseItem> listToDamage, List<BaseItem> centers, List<BaseItem> nearItems,  bool asCenter = false, bool getNear = true)
    {
        bool needTileDamageBackField = false;
        if (!asCenter)
        {
            // Only a newly added plain item counts and gets its back cell. A repeated call for the
            // same item still runs the tile logic below, but it adds nothing already listed.
            if (!centers.Contains(item) && !listToDamage.Contains(item))
            {
                _tilesToDestroy++;
                listToDamage.Add(item);
                needTileDamageBackField = true;
            }
        }
        else
        {
            // Centers always count and always take their back cell, even if the same item was
            // listed before.
            needTileDamageBackField = true;
            centers.Add(item);
            _tilesToDestroy++;
        }

        //если предмет на главном поле это плитка - добавляем к другим необходимым плиткам
        if (item is Tile)
        {
            List<BaseItem> horizontalItems = new List<BaseItem>();
            List<BaseItem> verticalItems = new List<BaseItem>();

            //если плитка может повредить фон, - повреждаем и его
            if ((item as Tile).IsCanDamageBackField())
            {
                // Only LongHorizontal, LongVertical and Cross extend through a line. Other super
                // types, such as SuperLong, add nothing here.
                switch ((item as Tile).GetSuperType())
                {
                    case FigureType.LongHorizontal:
                        GetHorizontalAndRun(item.Coords, horizontalItems);
                        foreach (BaseItem tmpItem in horizontalItems)
                        {
                            // Recursion ends because each recursive call receives only items
                            // missing from both lists, and it adds that item before scanning
                            // further. The line that contains the first tile then skips it.
                            // Duplicates from GetRandomColorItems are filtered by the same check.
                            if (!listToDamage.Contains(tmpItem) && !centers.Contains(tmpItem))
                            {
                                AddToDamageList(tmpItem, listToDamage, centers, nearItems, false, false);
                            }
                        }
                        break;

                    case FigureType.LongVertical:
                        GetVerticalAndRun(item.Coords, verticalItems);
                        foreach (BaseItem tmpItem in verticalItems)
                        {
                            if (!listToDamage.Contains(tmpItem) && !centers.Contains(tmpItem))
                            {
                                AddToDamageList(tmpItem, listToDamage, centers, nearItems, false, false);
                            }
                        }
                        break;

                    case FigureType.Cross:
                        GetVerticalAndRun(item.Coords, verticalItems);
                        foreach (BaseItem tmpItem in verticalItems)
                        {
                            if (!listToDamage.Contains(tmpItem) && !centers.Contains(tmpItem))
                            {
                                AddToDamageList(tmpItem, listToDamage, centers, nearItems, false, false);
                            }
                        }
                        GetHorizontalAndRun(item.Coords, horizontalItems);
                        foreach (BaseItem tmpItem in horizontalItems)
                        {
                            if (!listToDamage.Contains(tmpItem) && !centers.Contains(tmpItem))
                            {
                                AddToDamageList(tmpItem, listToDamage, centers, nearItems, false, false);
                            }
                        }
                        break;
                }
            }

            // Neighbours are not deduplicated, so a cell next to two tiles is listed and counted
            // once per tile. This keeps the expected count equal to the number of DamageAsNearItem
            // calls.
            if (getNear)
            {
                // тут так же мы проверяем соседние рыбки - собираем их во второй лист и взрывам потом
                _tilesToDestroy += GetLittleCross(item.Coords, nearItems);
            }

            // This runs only when this call added the item, so an item's back cell is queued once
            // through this path.
            if (needTileDamageBackField)
            {
                AddBackField(listToDamage, item.Coords);
            }
        }
    }

    /// <summary>
    /// Queues the back cell at the coordinates when it exists and the main-field item at those
    /// coordinates passes IsCanDamageBackField. The main cell must be non-null whenever a back cell
    /// exists there.
    /// </summary>
    private void AddBackField(List<BaseItem> listToAdd, ItemCoords coords)
    {
        if (_backField[coords.I, coords.J] != null && _mainField[coords.I, coords.J].IsCanDamageBackField())
        {
            _tilesToDestroy++;
            listToAdd.Add(_backField[coords.I, coords.J]);
        }
    }
    /// <summary>
    /// Every damaged item must call this exactly once; the count must reach _tilesToDestroy exactly,
    /// since an overshoot never fires the callback.
    /// </summary>
    public void OnSingleTileDamaged(BaseItem item, bool destroyTile = true)
    {
        // The count goes up even when destroyTile is false, so a report that keeps the item on the
        // board still moves the batch toward completion.
        _destroyedTiles++;
        if (destroyTile)
        {
            //если итем - тайл или is котик со смущенной мордой то чистим из главного массива
            if (IsFishOrRun(item.Type))
            {
                // Fish and SuperLongTile items are queued for pool release only once, even if one
                // item reports several times.
                ClearMainField(item.Coords);
                if (!itemToRelease.Contains(item))
                {
                    itemToRelease.Add(item);
                }
            }
            else if (item.Type == ItemType.Cannon)
            {
                ClearMainField(item.Coords);
                _fieldController.DestroyCannon(item);
            }
            else if (item.Type == ItemType.Cabbage)
            {
                ClearMainField(item.Coords);
                _fieldController.DestroyCabbageGO(item);
            }
            else
            {
                switch (item.Type)
                {
                    //если разрушенный итем был задним фоном зануляем его
                    case ItemType.BackItem:
                    case ItemType.BackItem2:
                        // Back items live only in _backField, so clearing that cell removes them.
                        _backField[item.Coords.I, item.Coords.J] = null;
                        break;
                }

                // For any remaining type that the field controller treats as a bottom item, the
                // main-field cell is cleared too.
                if (_fieldController.IsBottomItem(item.Type))
                {
                    ClearMainField(item.Coords);
                }
            }
        }

        // Completion triggers only on exact equality. For example, three tiles that each have a
        // passing back cell and no near neighbours expect 6 reports, so the callback runs on the
        // sixth.
        if (_destroyedTiles == _tilesToDestroy)
        {
            // Each queued item is cast to MovingItem before release.
            foreach (BaseItem releasingItem in itemToRelease)
            {
                _poolController.ReleaseItem(releasingItem as MovingItem);
            }
            // In sequence mode, the flag stays set here and is cleared only by EndDamageSequence.
            if (!_sequenceMode)
            {
                _isAnimated = false;
            }
            if (_callback != null)
            {
                _callback();
            }

        }
    }

    /// <summary>
    /// Writes through to the shared array given to the constructor.
    /// </summary>
    public void ClearMainField(ItemCoords coords)
    {
        _mainField[coords.I, coords.J] = null;
    }

    /// <summary>
    /// True from the start of a batch until it completes outside sequence mode, or until
    /// EndDamageSequence runs.
    /// </summary>
    public bool IsAnimated()
    {
        return _isAnimated;
    }
}

//класс который содержит в себе главный предмет и все предметы до которых он может дотянуться
public class ItemSequenceData
{
    //главный предмет - тот на котором по кому нанеосится урон
    public BaseItem MainItem;

    //лист фишек которые могут получить урон
    public List<BaseItem> DamageList;

    //листы с предметами, которые получат повреждения как центры
    public List<BaseItem> CenterList;

    //листы с предметами, который рядом с каким-то center элементом, получат повреждения
    public List<BaseItem> NearList;

    /// <summary>
    /// The lists start empty, so an entry is usable with no items. PrepareDestroySequence assigns
    /// fresh lists to them anyway.
    /// </summary>
    public ItemSequenceData()
    {
        DamageList = new List<BaseItem>();
        CenterList = new List<BaseItem>();
        NearList = new List<BaseItem>();
    }
}
