/*
 * Builds the board for the current level and supplies new tile colors afterwards. GenerateField
 * loads the level data, shifts the field parents so a board smaller than the full field is
 * centred, turns the per-color chances into cumulative weight ranges, replaces RandomTile cells
 * with colors that differ from their neighbours, and then walks every cell, creating main-layer
 * items and back-layer items. Tiles come from the pool and get their overlay states; other items
 * are instantiated from prefabs. The ranges, chances and color list stored in fields are reused by
 * GetRandomizedItem and GetAvailableTileColors, so a generation call has to run before those.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldGenerator : MonoBehaviour {

    private BaseItem[,] _mainField;
    private BaseItem[,] _backField;

    /// <summary>
    /// Per color index 0 to 6, the half-open slice [min, max) of the total weight, or -1 for both
    /// when that color's chance is zero; for example chances 2, 0, 3 give red [0, 2), green -1,
    /// blue [2, 5) and _maxRange 5.
    /// </summary>
    private float[] _rangesMax;
    private float[] _rangesMin;
    private float _maxRange;
    private float[] _chances;


    public Transform FieldParent;
    public Transform FieldBackgroundParent;
    public Transform FieldTaskParticlesParent;

    public TilePoolController PoolController;
    public FieldController FieldController;

    public BackgroundCellLine[] BackgroundLines;

    public GameObject HolePrefab;
    public GameObject BootPrefab;
    public GameObject JarPrefab;
    public GameObject BottlePrefab;
    public GameObject WheelPrefab;
    public GameObject AnchorPrefab;
    public GameObject LocustPrefab;
    public GameObject NestPrefab;
    public GameObject TileBreakerPrefab;
    public GameObject BreakedPrefab;
    public GameObject SpiderPrefab;
    public GameObject MolePrefab;
    public GameObject CannonPrefab;
    public GameObject WormFlyPrefab;
    public GameObject RockPrefab;
    public GameObject CabbagePrefab;
    public GameObject CabbageButterflyPrefab;
    public GameObject SnailLairPrefab;

    private int _newItemCounter;
    /// <summary>
    /// Filled during normal generation with the colors whose chance is positive, in index order
    /// from red to white.
    /// </summary>
    private List<ItemType> _avaliableColors;


    public LevelFieldData GenerateField(BaseItem[,] mainField, BaseItem[,] backField) {
        return GenerateNormalField(mainField,backField);
    }

    private LevelFieldData GenerateNormalField(BaseItem[,] mainField, BaseItem[,] backField) {
        int snailCounter = 0;
        _avaliableColors = new List<ItemType>();
        LevelFieldData data = AppController.GetInstance().LoadCurrentLevel();
        // paddingX is half the missing width, while paddingY holds the full missing height and is
        // halved where used; with two columns fewer than the full field, the board moves right by
        // one cell width. Both use integer division.
        int paddingX = (Constants.FIELD_SIZE - data.Columns) * Constants.CELL_SIZE / 2;
        int paddingY = (Constants.FIELD_SIZE - data.Rows)*Constants.CELL_SIZE;
        // Adds to the current position rather than setting it, so each generation call shifts the
        // parents by the padding again.
        FieldParent.transform.localPosition += new Vector3(paddingX,-paddingY/2,0);
        FieldTaskParticlesParent.transform.localPosition += new Vector3(paddingX, -paddingY/2, 0);




        // Sized for seven tile colors, so the level's chance array must not have more than seven
        // entries.
        _rangesMax = new float[7];
        _rangesMin = new float[7];
        _maxRange = 0;
        _chances = data.Chances;
        for (int i = 0; i < data.Chances.Length; i++) {
            _rangesMax[i] = -1;
            _rangesMin[i] = -1;
            if (data.Chances[i] > 0) {
                _rangesMin[i] = _maxRange;
                _rangesMax[i] = _maxRange + data.Chances[i];
                _maxRange = _rangesMax[i];
                _avaliableColors.Add(GetItemTypeFromIndex(i));
            }

        }
        // Must run after _avaliableColors is filled above, because random cells draw their color
        // from that list.
        RandomizeField(data);
        for (int i = 0; i < Constants.FIELD_SIZE; i++) {
            for (int j = 0; j < Constants.FIELD_SIZE; j++) {
                switch (data.MainField[i, j]) {
                    case ItemType.TileRed:
                    case ItemType.TileGreen:
                    case ItemType.TileBlue:
                    case ItemType.TileYellow:
                    case ItemType.TilePurple:
                    case ItemType.TileOrange:
                    case ItemType.TileWhite:
                        // Only tiles come from the pool; every other item type below is a fresh
                        // prefab instance.
                        mainField[i, j] = PoolController.GetFreeItem();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, data.MainField[i, j], FieldController);
                        Tile tile = mainField[i, j] as Tile;
                        // Each overlay is applied only when the level data marks it for this cell;
                        // counted overlays such as package, lock, conch, echinus and root pass
                        // their stored value on as the state.
                        if (data.Package[i, j] > 0) {
                            tile.SetUpperLayerState(data.Package[i, j]);
                        }
                        if (data.Star[i, j]) {
                            tile.SetStarState(true);
                        }
                        if (data.UpperLock[i, j] > 0) {
                            tile.SetUpperLockState(data.UpperLock[i, j]);
                        }
                        if (data.Conch[i, j] > 0) {
                            tile.SetUpperBlockState(data.Conch[i, j]);
                            
                        }
                        if (data.Cocoon[i, j] > 0) {
                            tile.SetCocoonState(true);
                        }
                    
                        if (data.Oil[i, j]) {
                            tile.SetSpreadState(true);
                        }
                        if (data.Echinus[i, j] > 0) {
                            tile.SetExplosiveState(data.Echinus[i, j]);
                        }
                        if (data.Net[i, j]) {

                            tile.SetNetState(true, false);
                        }
                        if (data.Root[i, j] > 0) {

                            tile.SetRootType(data.Root[i, j]);
                        }
                        if (data.Snail[i, j]) {

                            tile.SetSnailState(true);
                        }

                        // Codes 1 to 4 map to horizontal, vertical, cross and super-long figures;
                        // any other positive code leaves the tile plain.
                        if (data.Supertiles[i, j] > 0) {
                            switch (data.Supertiles[i, j]) {
                                case 1:
                                    tile.ChangeSuperType(FigureType.LongHorizontal);
                                    break;
                                case 2:
                                    tile.ChangeSuperType(FigureType.LongVertical);
                                    break;
                                case 3:
                                    tile.ChangeSuperType(FigureType.Cross);
                                    break;
                                case 4:
                                    tile.ChangeSuperType(FigureType.SuperLong);
                                    break;
                            }
                        }

                        break;
                    case ItemType.Hole:
                        mainField[i, j] = GenerateHole();
                        // The background cell behind a hole is hidden; note the background arrays
                        // are indexed [j] then [i].
                        BackgroundLines[j].Item[i].SetActive(false);
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Hole, FieldController);
                        break;
                    // These five types share one prefab, and the type passed to Init tells them
                    // apart; RefreshBottomGraphics runs after all states are set so the graphics
                    // reflect them.
                    case ItemType.BottomItem:
                    case ItemType.Manure:
                    case ItemType.Bailer:
                    case ItemType.Glove:
                    case ItemType.Hose:
                        mainField[i, j] = GenerateBoot();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, data.MainField[i, j], FieldController);
                        if (data.Net[i, j])
                        {
                            (mainField[i, j] as BottomItem).SetNetState(true);
                        }
                        if (data.Root[i, j] > 0)
                        {
                            (mainField[i, j] as BottomItem).SetRootType(data.Root[i, j]);
                        }
                        if (data.UpperLock[i, j] > 0)
                        {
                            (mainField[i, j] as BottomItem).SetUpperLockState(data.UpperLock[i, j]);
                        }
                        if (data.Oil[i, j])
                        {
                            (mainField[i, j] as BottomItem).SetSpreadState(true);
                        }
                        if (data.Conch[i, j] > 0)
                        {
                            (mainField[i, j] as BottomItem).SetUpperBlockState(data.Conch[i, j]);
                        }
                        (mainField[i, j] as BottomItem).RefreshBottomGraphics();
                        break;
                    case ItemType.Nest:
                        mainField[i, j] = GenerateNest();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Nest, FieldController);
                        break;
                    // A TileBreaker cell becomes a Breaked item initialised with the Breaked type,
                    // and its LifeTime is lowered by one right after Init.
                    case ItemType.TileBreaker:
                        mainField[i, j] = GenerateBreaked();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Breaked, FieldController);
                        (mainField[i,j] as Breaked).LifeTime--;
                        break;
                    case ItemType.Spider:
                        mainField[i, j] = GenerateSpider();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Spider, FieldController);
                        break;
                    case ItemType.Mole:
                        mainField[i, j] = GenerateMole();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Mole, FieldController);
                        break;
                    case ItemType.Cannon:
                        mainField[i, j] = GenerateCannon();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Cannon, FieldController);
                        (mainField[i, j] as Cannon).SetLives(data.Cannon[i, j]);
                        break;
                    case ItemType.WormFly:
                        mainField[i, j] = GenerateRock();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.WormFly, FieldController);
                        break;
                    case ItemType.Cabbage:
                        mainField[i, j] = GenerateCabbage();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Cabbage, FieldController);
                        break;
                }


                // The back layer is read independently of the main layer, so one cell can hold
                // both a main item and a back item.
                switch (data.BackField[i, j]) {
                    case ItemType.BackItem:
                        backField[i, j] = GenerateJar();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.BackItem, FieldController);
                        (backField[i,j] as BackItem).SetLevel(false);
                        break;
                    // BackItem2 uses the same prefab and Init type as BackItem; only the level
                    // flag passed to SetLevel differs.
                    case ItemType.BackItem2:
                        backField[i, j] = GenerateJar();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.BackItem, FieldController);
                        (backField[i, j] as BackItem).SetLevel(true);
                        break;
                    case ItemType.SnailLair:
                        // Incremented before use, so snail lairs are numbered from 1 in the order
                        // the scan meets them.
                        snailCounter++;
                        backField[i, j] = GenerateSnailLair();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.SnailLair, FieldController);
                        (backField[i, j] as SnailLair).InitSnail(snailCounter, (int) data.SnailLair[i, j][1], (int) data.SnailLair[i, j][6],data.SnailLair[i,j][0],data.SnailLair[i,j][2], data.SnailLair[i, j][3], data.SnailLair[i, j][4], data.SnailLair[i, j][5], data.SnailLair[i, j][7], data.SnailLair[i, j][8]);
                        break;
                }
            }
        }
        return data;
    }

    /// <summary>
    /// Builds a fixed layout: a three-by-three block of tiles at indices 5 to 7 in both directions,
    /// one of them a horizontal supertile, and holes everywhere else, with the task's moves set to
    /// 8. Unlike normal generation it fills no available-color list.
    /// </summary>
    private LevelFieldData GenerateFieldForTest(BaseItem[,] mainField, BaseItem[,] backField) {
        LevelFieldData data = AppController.GetInstance().LoadCurrentLevel();

        _rangesMax = new float[7];
        _rangesMin = new float[7];
        _maxRange = 0;
        _chances = data.Chances;
        for (int i = 0; i < data.Chances.Length; i++) {
            _rangesMax[i] = -1;
            _rangesMin[i] = -1;
            if (data.Chances[i] > 0) {
                _rangesMin[i] = _maxRange;
                _rangesMax[i] = _maxRange + data.Chances[i];
                _maxRange = _rangesMax[i];
            }
        }

        data.Task.Terms.Moves = 8;

        for (int i = 0; i < Constants.FIELD_SIZE; i++) {
            for (int j = 0; j < Constants.FIELD_SIZE; j++) {
                if (i == 5 && j == 5) {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileRed, FieldController);
                } else
                    if (i == 6 && j == 5) {
                        mainField[i, j] = PoolController.GetFreeItem();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileGreen, FieldController);
                    } else
                        if (i == 7 && j == 5) {
                            mainField[i, j] = PoolController.GetFreeItem();
                            mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileRed, FieldController);
                        } else
                            if (i == 5 && j == 6) {
                                mainField[i, j] = PoolController.GetFreeItem();
                                mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileBlue, FieldController);
                            } else
                                if (i == 6 && j == 6) {
                                    mainField[i, j] = PoolController.GetFreeItem();
                                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileRed, FieldController);
                                } else
                                    if (i == 7 && j == 6) {
                                        mainField[i, j] = PoolController.GetFreeItem();
                                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileYellow, FieldController);
                                        (mainField[i, j] as Tile).ChangeSuperType(FigureType.LongHorizontal);
                                    } else
                                        if (i == 5 && j == 7) {
                                            mainField[i, j] = PoolController.GetFreeItem();
                                            mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TilePurple, FieldController);
                                        } else
                                            if (i == 6 && j == 7) {
                                                mainField[i, j] = PoolController.GetFreeItem();
                                                mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileOrange, FieldController);
                                            } else
                                                if (i == 7 && j == 7) {
                                                    mainField[i, j] = PoolController.GetFreeItem();
                                                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.TileWhite, FieldController);
                                                } else {
                                                    mainField[i, j] = GenerateHole();
                                                    BackgroundLines[j].Item[i].SetActive(false);
                                                }
            }
        }
        return data;

    }

    /// <summary>
    /// Public entry for new tile colors; it uses the weight ranges built by the last generation
    /// call.
    /// </summary>
    public ItemType GetRandomizedItem() {
        return GetRandomizedTile();
    }

    /// <summary>
    /// Starts from every available color, removes any color held by the four orthogonal neighbours,
    /// and picks uniformly from what is left, ignoring the weights. Cells are resolved in scan
    /// order, so earlier neighbours already hold real colors while later ones may still be
    /// RandomTile, which the list never contains. With only red and green available and neighbours
    /// red and green, nothing is left and the weighted pick is used, which can produce a match.
    /// </summary>
    private ItemType GetRandomizedTileWithoutChance(int i, int j, ItemType[,] loadedField)
    {
        List<ItemType> avaliableTypes = new List<ItemType>(_avaliableColors);

        if (i > 0 && avaliableTypes.Contains(loadedField[i-1,j]))
        {
            avaliableTypes.Remove(loadedField[i - 1, j]);
        }
        if (i < 7 && avaliableTypes.Contains(loadedField[i + 1, j]))
        {
            avaliableTypes.Remove(loadedField[i + 1, j]);
        }
        if (j > 0 && avaliableTypes.Contains(loadedField[i, j-1]))
        {
            avaliableTypes.Remove(loadedField[i, j - 1]);
        }
        if (j < 7 && avaliableTypes.Contains(loadedField[i, j + 1]))
        {
            avaliableTypes.Remove(loadedField[i, j + 1]);
        }

        if (avaliableTypes.Count > 0)
        {
            // The integer overload of Random.Range excludes its upper bound, so every index in the
            // list can be chosen.
            return avaliableTypes[Random.Range(0, avaliableTypes.Count)];
        }
        else
        {
            Debug.Log(string.Format("cannot break combination at ({0},{1})", i, j));
            return GetRandomizedItem();
        }

    }

    /// <summary>
    /// Draws a value in [0, _maxRange] and returns the color whose slice contains it; with slices
    /// red [0, 2) and blue [2, 5), a draw of 3.4 gives blue. A draw equal to _maxRange, or a total
    /// weight of zero, matches no slice and falls through to blue.
    /// </summary>
    private ItemType GetRandomizedTile() {
        float range = Random.Range(0f, _maxRange);
        for (int i = 0; i < _chances.Length; i++) {

            if ((_rangesMax[i] >= 0)
                && (_rangesMin[i] >= 0)
                && (range >= _rangesMin[i])
                && (range < _rangesMax[i])) {
                return GetItemTypeFromIndex(i);
            }
        }
        return ItemType.TileBlue;
    }

    /// <summary>
    /// Gives a scripted sequence: white on the first three calls, then green, yellow and white on
    /// calls 4, 5 and 6, and weighted random colors from the seventh call on.
    /// </summary>
    private ItemType GenerateTestRandomizedItem() {
        if (_newItemCounter < 3) {
            _newItemCounter++;
            return ItemType.TileWhite;
        }
        _newItemCounter++;
        switch (_newItemCounter) {
            case 4:
                return ItemType.TileGreen;
            case 5:
                return ItemType.TileYellow;
            case 6:
                return ItemType.TileWhite;
            default:
                return GetRandomizedTile();
        }
    }

    /// <summary>
    /// Rebuilds the list from _chances on each call, in the same index order as _avaliableColors,
    /// so callers get their own copy.
    /// </summary>
    public List<ItemType> GetAvailableTileColors() {
        List<ItemType> colors = new List<ItemType>();
        for (int i = 0; i < _chances.Length; i++) {
            if (_chances[i] > 0) {
                colors.Add(GetItemTypeFromIndex(i));
            }

        }
        return colors;
    }

    /// <summary>
    /// Index order matches the chance array; an index outside 0 to 6 yields red.
    /// </summary>
    private ItemType GetItemTypeFromIndex(int i) {
        switch (i) {
            case 0:
                return ItemType.TileRed;
            case 1:
                return ItemType.TileGreen;
            case 2:
                return ItemType.TileBlue;
            case 3:
                return ItemType.TileYellow;
            case 4:
                return ItemType.TilePurple;
            case 5:
                return ItemType.TileOrange;
            case 6:
                return ItemType.TileWhite;
            default:
                return ItemType.TileRed;
        }
    }

    /// <summary>
    /// Inverse of GetItemTypeFromIndex; a type that is not a tile color keeps index 0, so the
    /// answer then follows red's chance.
    /// </summary>
    private bool IsCanGenerateItem(ItemType type) {
        int itemIndex = 0;
        switch (type) {
            case ItemType.TileRed:
                itemIndex = 0;
                break;
            case ItemType.TileGreen:
                itemIndex = 1;
                break;
            case ItemType.TileBlue:
                itemIndex = 2;
                break;
            case ItemType.TileYellow:
                itemIndex = 3;
                break;
            case ItemType.TilePurple:
                itemIndex = 4;
                break;
            case ItemType.TileOrange:
                itemIndex = 5;
                break;
            case ItemType.TileWhite:
                itemIndex = 6;
                break;
        }

        if (_chances[itemIndex] > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Overwrites RandomTile entries in the loaded data itself, row by row, so later cells see the
    /// colors already chosen for earlier ones.
    /// </summary>
    private void RandomizeField(LevelFieldData loadedField)
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if(loadedField.MainField[i,j] == ItemType.RandomTile)
                {
                    loadedField.MainField[i,j] = GetRandomizedTileWithoutChance(i, j, loadedField.MainField);
                }
            }
        }
    }

    /// <summary>
    /// Each Generate method makes a new instance of its prefab and returns the named component,
    /// which is null if the prefab lacks it.
    /// </summary>
    public Hole GenerateHole() {
        return Instantiate(HolePrefab).GetComponent<Hole>();
    }
    
    public CabbageButterfly GenerateCabbageButterfly()
    {
        return Instantiate(CabbageButterflyPrefab).GetComponent<CabbageButterfly>();
    }

    public Locust GenerateLocust()
    {
        return Instantiate(LocustPrefab).GetComponent<Locust>();
    }

    public BottomItem GenerateBoot() {
        return Instantiate(BootPrefab).GetComponent<BottomItem>();
    }

    public BackItem GenerateJar() {
        return Instantiate(JarPrefab).GetComponent<BackItem>();
    }

    public SnailLair GenerateSnailLair()
    {
        return Instantiate(SnailLairPrefab).GetComponent<SnailLair>();
    }

    public Nest GenerateNest() {
        return Instantiate(NestPrefab).GetComponent<Nest>();
    }

    public TileBreaker GenerateTileBreaker()
    {
        return Instantiate(TileBreakerPrefab).GetComponent<TileBreaker>();
    }

    public Breaked GenerateBreaked()
    {
        return Instantiate(BreakedPrefab).GetComponent<Breaked>();
    }

    public Spider GenerateSpider()
    {
        return Instantiate(SpiderPrefab).GetComponent<Spider>();
    }

    public Mole GenerateMole() {
        return Instantiate(MolePrefab).GetComponent<Mole>();
    }

    public Cannon GenerateCannon()
    {
        return Instantiate(CannonPrefab).GetComponent<Cannon>();
    }

    public WormFly GenerateWormFly()
    {
        return Instantiate(WormFlyPrefab).GetComponent<WormFly>();
    }

    public Rock GenerateRock() {
        return Instantiate(RockPrefab).GetComponent<Rock>();
    }

    public Cabbage GenerateCabbage() {
        return Instantiate(CabbagePrefab).GetComponent<Cabbage>();
    }

    /// <summary>
    /// Counts the cell itself and up to two cells before it along i and along j that hold the same
    /// tile type, and reports true once either direction reaches three; for example red at [3, j],
    /// [4, j] and [5, j] with i = 5 returns true. The default type and non-tile types return false
    /// at once.
    /// </summary>
    private bool CheckFieldGeneration(int i, int j, ItemType type, ItemType[,] arr) {
        if (type == default(ItemType)) {
            return false;
        }
        if (!FieldController.IsTile(type)) {
            return false;
        }

        List<Vector2> initialX = new List<Vector2>();
        List<Vector2> initialY = new List<Vector2>();

        for (int x = 0; x < 3; x++) {
            if (((i - x) >= 0) && arr[i - x, j] == type) {
                initialY.Add(new Vector2(j ,i - x));
            }
            if (((j - x) >= 0) && arr[i, j - x] == type) {
                initialX.Add(new Vector2(j - x, i));
            }

            if (initialX.Count == 3 || initialY.Count == 3) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the tile types of the orthogonal neighbours, then tries the ItemType values 1 to 6
    /// in order and takes the first one that no neighbour holds and that has a positive chance; if
    /// none qualifies, the weighted random pick made beforehand is returned.
    /// </summary>
    private ItemType GetTypeOtherThanNeighbours(int i, int j, ItemType type, ItemType[,] arr) {
        List<ItemType> neighbours = new List<ItemType>();


        if (i - 1 >= 0 && FieldController.IsTile(arr[i - 1, j])) {
            neighbours.Add(arr[i - 1, j]);
        }
        if (i + 1 <= 7 && FieldController.IsTile(arr[i + 1, j])) {
            neighbours.Add(arr[i + 1, j]);
        }
        if (j - 1 >= 0 && FieldController.IsTile(arr[i, j - 1])) {
            neighbours.Add(arr[i, j - 1]);
        }
        if (j + 1 <= 7 && FieldController.IsTile(arr[i, j + 1])) {
            neighbours.Add(arr[i, j + 1]);
        }
        ItemType newType = GetRandomizedItem();

        for (int k = 1; k < 7; k++) {

            if (!neighbours.Contains((ItemType)k) && IsCanGenerateItem((ItemType)k)) {
                newType = (ItemType)k;
                break;
            }
        }

        return newType;
    }
}

/// <summary>
/// Serializable so each line's GameObject array can be filled in the Inspector; the generator
/// indexes it as BackgroundLines[j].Item[i].
/// </summary>
[System.Serializable]
public class BackgroundCellLine
{
    public GameObject[] Item;
}
