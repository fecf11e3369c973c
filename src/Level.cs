/*
 * Reads a level from an XML text resource into three grids of piece types, a list of menu item
 * descriptions and a set of level settings, then builds the live level inside a PlayState from
 * that data. The constructor runs loadFromXml once. loadFromLevel can then be called repeatedly:
 * it copies grid size, money, turns, tutorial, poem and flags onto the PlayState and instantiates
 * a prefab for every grid entry whose type it recognises. getType maps a tile's sheet coordinates
 * to a PieceType, and typeFromName maps item names to a PieceType for other callers. Most methods
 * are virtual, so subclasses can replace parsing, piece creation or money spawning.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the parsed level data between the single XML load and each later build of a play state;
/// the grids are indexed [column, row] with row 0 at the bottom.
/// </summary>
public class Level {

    /// <summary>
    /// Pixel size of one grid cell. Tile positions and map width and height in the XML are in
    /// pixels and are divided by this, so x=96 becomes column 3.
    /// </summary>
    public const int TILE_SIZE = 32;

    /// <summary>
    /// Pixel offsets of each piece's image in the tile sheet: an X constant picks the sheet column
    /// and the Y constants pick the row within it, each step 32 apart. getType compares a tile's
    /// tx/ty attributes against these, and the trailing //n notes there give each offset divided by
    /// 32.
    /// </summary>
    protected const int TRAIN_X = 0;
    protected const int TRAIN_Y = 0;
    protected const int RIGHT_TRAIN_Y = 32;
    protected const int DOWN_TRAIN_Y = 64;
    protected const int LEFT_TRAIN_Y = 96;
    protected const int UP_TRAIN_Y = 128;
    protected const int CARRIAGE_Y = 160;
    protected const int TNT_CARRIAGE_Y = 192;
    protected const int EMPTY_CARRIAGE_Y = 224;
    protected const int BOULDER_CARRIAGE_Y = 256;

    /// <summary>
    /// Track pieces occupy the second sheet column, at tx 32.
    /// </summary>
    protected const int TRACK_X = 32;
    protected const int HORIZONTAL_TRACK_Y = 0;
    protected const int VERTICAL_TRACK_Y = 32;
    protected const int NORTHWEST_TRACK_Y = 64;
    protected const int NORTHEAST_TRACK_Y = 96;
    protected const int SOUTHEAST_TRACK_Y = 128;
    protected const int SOUTHWEST_TRACK_Y = 160;

    /// <summary>
    /// Rocks, money, big dynamite, boulders, both lights, switches and cacti share the third sheet
    /// column, at tx 64.
    /// </summary>
    protected const int WALL_X = 64;
    protected const int ROCK_Y = 0;
    protected const int MONEY_Y = 32;
    protected const int BIG_DYNAMITE_Y = 64;
    protected const int BOULDER_Y = 96;
    protected const int RED_LIGHT_Y = 128;
    protected const int GREEN_LIGHT_Y = 160;
    protected const int SWITCH_Y = 192;
    protected const int CACTUS_Y = 224;

    /// <summary>
    /// Damsels and the villain are in the fourth sheet column, at tx 96.
    /// </summary>
    protected const int DAMSEL_X = 96;
    protected const int DAMSEL_Y = 0;
    protected const int TIED_DAMSEL_Y = 32;
    protected const int VILLAIN_Y = 64;

    /// <summary>
    /// -1 means the XML gave no money value, and loadFromLevel then leaves playState.money as it
    /// was.
    /// </summary>
    protected int _money = -1;
    /// <summary>
    /// Turn count used when the settings give no time; it is copied to playState.turnsLeft on every
    /// build.
    /// </summary>
    protected int _time = 120;
    protected int _width;
    protected int _height;
    protected string _levelName;
    /// <summary>
    /// Three stacked grids indexed [x, y]. loadFromXml fills them with EMPTY_TYPE and then
    /// overwrites cells from the bottom, mid and top layers, so a cell can hold one piece per
    /// layer.
    /// </summary>
    protected PieceType[,] _bottomLayer;
    protected PieceType[,] _midLayer;
    protected PieceType[,] _topLayer;
    /// <summary>
    /// Descriptions only; loadFromLevel turns each one into a fresh TouchMenuItem on every call.
    /// </summary>
    protected List<MenuItemDesc> _menuItems;
    protected string _tutorialName;
    protected string _poemName;
    protected bool _aristocratDamsels;
    protected bool _villainLevel;
    /// <summary>
    /// 0 means no seed was given, and the global random seed is then left alone.
    /// </summary>
    protected int _randomSeed;
    /// <summary>
    /// True until the first loadFromLevel finishes. It decides whether the poem name is passed on,
    /// so a poem is offered only on the first build from this Level object and not on reloads.
    /// </summary>
    protected bool _firstLoad;

    /// <summary>
    /// Parsing happens here, once. The file name serves both as the Resources path and as the name
    /// returned by levelName.
    /// </summary>
    public Level(string levelFileName) {
        _firstLoad = true;
        _levelName = levelFileName;
        loadFromXml(levelFileName);
    }

    public string levelName {
        get { return _levelName; }
    }

    /// <summary>
    /// Builds this level into playState. Each call instantiates new scene objects and appends new
    /// menu items to playState.menuItems, so the caller must hand over a play state that should
    /// receive them.
    /// </summary>
    public virtual void loadFromLevel(PlayState playState) {
        //set the play states width and height
        playState.gridWidth = _width;
        playState.gridHeight = _height;

        // Only a value read from the XML overrides the play state's current money.
        if(_money != -1) {
            playState.money = _money;
        }

        //instantiate the menu items and move them to the play state
        foreach (MenuItemDesc desc in _menuItems) {
            // Every stored description becomes a new TouchMenuItem, including the track entry
            // added by loadFromXml. Each one is appended to whatever list the play state already
            // holds.
            playState.menuItems.Add(menuItemFromDesc(desc, playState));
        }

        playState.turnsLeft = _time;

        playState.tutorialName = _tutorialName;
        // Reloads from the same Level object pass no poem, because _firstLoad is cleared at the
        // end of this method.
        if(_firstLoad) {
            playState.poemName = _poemName;
        } else {
            playState.poemName = null;
        }

        playState.aristocratDamsels = _aristocratDamsels;
        playState.villainLevel = _villainLevel;

        // Seeding happens before any piece is created, so random calls made from here on follow
        // the same sequence on every load that uses this seed.
        if(_randomSeed != 0) {
            UnityEngine.Random.seed = _randomSeed;
        }

        //go through grid and place all of the pieces
        for (int i = 0; i < _width; i++) {
            for (int j = 0; j < _height; j++) {
                Vector2 actualPosition = playState.toActualCoordinates(new Vector2(i, j));

                //layers
                PieceType[] layers = {_bottomLayer[i,j], _midLayer[i,j], _topLayer[i,j]};
                // Each branch instantiates a prefab and parents it under the play state. It then
                // sets the position and any type-specific field, and calls init() last so that
                // init runs with those values already in place. EMPTY_TYPE matches no branch and
                // creates nothing.
                foreach (PieceType type in layers) {
                    //train
                    if(type == PieceType.TRAIN_TYPE) {
                        GameObject train = GameObject.Instantiate(playState.trainPrefab) as GameObject;
                        train.transform.parent = playState.transform;

                        // No dir is set for the plain train, so it keeps the Train component's own
                        // default.
                        Train trainParts = train.GetComponent<Train>();
                        trainParts.x = actualPosition.x;
                        trainParts.y = actualPosition.y;
                        trainParts.init();
                    } else if(type == PieceType.RIGHT_TRAIN_TYPE) { //right train
                        GameObject train = GameObject.Instantiate(playState.trainPrefab) as GameObject;
                        train.transform.parent = playState.transform;

                        Train trainParts = train.GetComponent<Train>();
                        trainParts.dir = Train.RIGHT;
                        trainParts.x = actualPosition.x;
                        trainParts.y = actualPosition.y;
                        trainParts.init();

                    } else if(type == PieceType.DOWN_TRAIN_TYPE) { //down train
                        GameObject train = GameObject.Instantiate(playState.trainPrefab) as GameObject;
                        train.transform.parent = playState.transform;

                        Train trainParts = train.GetComponent<Train>();
                        trainParts.dir = Train.DOWN;
                        trainParts.x = actualPosition.x;
                        trainParts.y = actualPosition.y;
                        trainParts.init();

                    } else if(type == PieceType.LEFT_TRAIN_TYPE) { //left train
                        GameObject train = GameObject.Instantiate(playState.trainPrefab) as GameObject;
                        train.transform.parent = playState.transform;

                        Train trainParts = train.GetComponent<Train>();
                        trainParts.dir = Train.LEFT;
                        trainParts.x = actualPosition.x;
                        trainParts.y = actualPosition.y;
                        trainParts.init();

                    } else if(type == PieceType.UP_TRAIN_TYPE) { //up train
                        GameObject train = GameObject.Instantiate(playState.trainPrefab) as GameObject;
                        train.transform.parent = playState.transform;

                        Train trainParts = train.GetComponent<Train>();
                        trainParts.dir = Train.UP;
                        trainParts.x = actualPosition.x;
                        trainParts.y = actualPosition.y;
                        trainParts.init();
                    } else if(type == PieceType.CARRIAGE_TYPE) { //carriage
                        GameObject trainCar = GameObject.Instantiate(playState.carriagePrefab) as GameObject;
                        trainCar.transform.parent = playState.transform;

                        Carriage carriage = trainCar.GetComponent<Carriage>();
                        carriage.x = actualPosition.x;
                        carriage.y = actualPosition.y;
                        carriage.init();
                    } else if(type == PieceType.TNT_CARRIAGE_TYPE) { //dynamite carriage
                        // The dynamite carriage has its own prefab and component and needs no
                        // extra flag.
                        GameObject trainCar = GameObject.Instantiate(playState.dynamiteCarriagePrefab) as GameObject;
                        trainCar.transform.parent = playState.transform;

                        DynamiteCarriage carriage = trainCar.GetComponent<DynamiteCarriage>();
                        carriage.x = actualPosition.x;
                        carriage.y = actualPosition.y;
                        carriage.init();
                    } else if(type == PieceType.EMPTY_CARRIAGE_TYPE) { //empty carriage
                        GameObject trainCar = GameObject.Instantiate(playState.emptyCarriagePrefab) as GameObject;
                        trainCar.transform.parent = playState.transform;

                        // The empty carriage has its own prefab but uses the same BoulderCarriage
                        // component as the boulder carriage; only the empty flag tells them apart.
                        BoulderCarriage carriage = trainCar.GetComponent<BoulderCarriage>();
                        carriage.x = actualPosition.x;
                        carriage.y = actualPosition.y;
                        carriage.empty = true;
                        carriage.init();

                    } else if(type == PieceType.BOULDER_CARRIAGE_TYPE) { //boulder carriage
                        GameObject trainCar = GameObject.Instantiate(playState.boulderCarriagePrefab) as GameObject;
                        trainCar.transform.parent = playState.transform;

                        BoulderCarriage carriage = trainCar.GetComponent<BoulderCarriage>();
                        carriage.x = actualPosition.x;
                        carriage.y = actualPosition.y;
                        carriage.empty = false;
                        carriage.init();
                    } else if(type == PieceType.HORIZONTAL_TRACK_TYPE) { //track
                        // All six track kinds share one prefab and differ only in orientation.
                        GameObject track = GameObject.Instantiate(playState.trackPrefab) as GameObject;
                        track.transform.parent = playState.transform;

                        Track trackPart = track.GetComponent<Track>();
                        trackPart.orientation = TrackDirection.HORIZONTAL;
                        trackPart.x = actualPosition.x;
                        trackPart.y = actualPosition.y;
                        trackPart.init();
                    } else if(type == PieceType.VERTICAL_TRACK_TYPE) { //vertical track
                        GameObject track = GameObject.Instantiate(playState.trackPrefab) as GameObject;
                        track.transform.parent = playState.transform;

                        Track trackPart = track.GetComponent<Track>();
                        trackPart.orientation = TrackDirection.VERTICAL;
                        trackPart.x = actualPosition.x;
                        trackPart.y = actualPosition.y;
                        trackPart.init();

                    } else if(type == PieceType.NORTHWEST_TRACK_TYPE) { //northwest track
                        GameObject track = GameObject.Instantiate(playState.trackPrefab) as GameObject;
                        track.transform.parent = playState.transform;

                        Track trackPart = track.GetComponent<Track>();
                        trackPart.orientation = TrackDirection.NORTHWEST;
                        trackPart.x = actualPosition.x;
                        trackPart.y = actualPosition.y;
                        trackPart.init();

                    } else if(type == PieceType.NORTHEAST_TRACK_TYPE) { //northeast track
                        GameObject track = GameObject.Instantiate(playState.trackPrefab) as GameObject;
                        track.transform.parent = playState.transform;

                        Track trackPart = track.GetComponent<Track>();
                        trackPart.orientation = TrackDirection.NORTHEAST;
                        trackPart.x = actualPosition.x;
                        trackPart.y = actualPosition.y;
                        trackPart.init();

                    } else if(type == PieceType.SOUTHEAST_TRACK_TYPE) { //southeast track
                        GameObject track = GameObject.Instantiate(playState.trackPrefab) as GameObject;
                        track.transform.parent = playState.transform;

                        Track trackPart = track.GetComponent<Track>();
                        trackPart.orientation = TrackDirection.SOUTHEAST;
                        trackPart.x = actualPosition.x;
                        trackPart.y = actualPosition.y;
                        trackPart.init();

                    } else if(type == PieceType.SOUTHWEST_TRACK_TYPE) { //southwest track
                        GameObject track = GameObject.Instantiate(playState.trackPrefab) as GameObject;
                        track.transform.parent = playState.transform;

                        Track trackPart = track.GetComponent<Track>();
                        trackPart.orientation = TrackDirection.SOUTHWEST;
                        trackPart.x = actualPosition.x;
                        trackPart.y = actualPosition.y;
                        trackPart.init();
                        
                    } else if(type == PieceType.ROCK_TYPE) { //rock
                        GameObject rock = GameObject.Instantiate(playState.rockPrefab) as GameObject;
                        rock.transform.parent = playState.transform;

                        Rock rockPart = rock.GetComponent<Rock>();
                        rockPart.x = actualPosition.x;
                        rockPart.y = actualPosition.y;
                        rockPart.init();

                    } else if(type == PieceType.BOULDER_TYPE) { //boulder
                        GameObject boulder = GameObject.Instantiate(playState.boulderPrefab) as GameObject;
                        boulder.transform.parent = playState.transform;

                        Boulder boulderPart = boulder.GetComponent<Boulder>();
                        boulderPart.x = actualPosition.x;
                        boulderPart.y = actualPosition.y;
                        boulderPart.init();

                    } else if(type == PieceType.MONEY_TYPE) { //money
                        // Money goes through spawnMoney, so a subclass override applies both here
                        // and wherever distribution rules spawn money.
                        spawnMoney(actualPosition.x, actualPosition.y, playState);

                    } else if(type == PieceType.DAMSEL_TYPE) { //damsel
                        GameObject newDamsel = GameObject.Instantiate(playState.damselPrefab) as GameObject;
                        newDamsel.transform.parent = playState.transform;

                        Damsel damsel = newDamsel.GetComponent<Damsel>();
                        damsel.x = actualPosition.x;
                        damsel.y = actualPosition.y;
                        // A free damsel is created moving. The tied damsel below uses the same
                        // prefab with moving set to false.
                        damsel.moving = true;
                        damsel.init();
                    } else if(type == PieceType.TIED_DAMSEL_TYPE) { //tied damsel
                        GameObject newDamsel = GameObject.Instantiate(playState.damselPrefab) as GameObject;
                        newDamsel.transform.parent = playState.transform;

                        Damsel damsel = newDamsel.GetComponent<Damsel>();
                        damsel.x = actualPosition.x;
                        damsel.y = actualPosition.y;
                        damsel.moving = false;
                        damsel.init();
                    } else if(type == PieceType.VILLAIN_TYPE) { //villain
                        GameObject newVillain = GameObject.Instantiate(playState.villainPrefab) as GameObject;
                        newVillain.transform.parent = playState.transform;

                        Villain villain = newVillain.GetComponent<Villain>();
                        villain.x = actualPosition.x;
                        villain.y = actualPosition.y;
                        villain.moving = true;
                        villain.init();
                    } else if(type == PieceType.BIG_DYNAMITE_TYPE) { //big dynamite
                        GameObject newBigDynamite = GameObject.Instantiate(playState.bigDynamitePrefab) as GameObject;
                        newBigDynamite.transform.parent = playState.transform;

                        BigDynamite bigDynamite = newBigDynamite.GetComponent<BigDynamite>();

                        bigDynamite.x = actualPosition.x;
                        bigDynamite.y = actualPosition.y;
                        bigDynamite.init();
                    } else if(type == PieceType.RED_LIGHT_TYPE) { //red light
                        // Both light colours share lightPrefab; the redLight flag is the only
                        // difference between them.
                        GameObject newStoplightObj = GameObject.Instantiate(playState.lightPrefab) as GameObject;
                        newStoplightObj.transform.parent = playState.transform;

                        Stoplight newStoplight = newStoplightObj.GetComponent<Stoplight>();
                        newStoplight.x = actualPosition.x;
                        newStoplight.y = actualPosition.y;
                        newStoplight.redLight = true;
                        newStoplight.init();

                    } else if(type == PieceType.GREEN_LIGHT_TYPE) { //green light
                        GameObject newStoplightObj = GameObject.Instantiate(playState.lightPrefab) as GameObject;
                        newStoplightObj.transform.parent = playState.transform;

                        Stoplight newStoplight = newStoplightObj.GetComponent<Stoplight>();
                        newStoplight.x = actualPosition.x;
                        newStoplight.y = actualPosition.y;
                        newStoplight.redLight = false;
                        newStoplight.init();

                    } else if(type == PieceType.SWITCH_TYPE) { //switch
                        GameObject newSwitch = GameObject.Instantiate(playState.switchPrefab) as GameObject;
                        newSwitch.transform.parent = playState.transform;

                        Switch switchPart = newSwitch.GetComponent<Switch>();
                        switchPart.x = actualPosition.x;
                        switchPart.y = actualPosition.y;
                        switchPart.init();
                    } else if(type == PieceType.CACTUS_TYPE) { //cactus
                        GameObject newCactus = GameObject.Instantiate(playState.cactusPrefab) as GameObject;
                        newCactus.transform.parent = playState.transform;

                        Cactus cactusPart = newCactus.GetComponent<Cactus>();
                        cactusPart.x = actualPosition.x;
                        cactusPart.y = actualPosition.y;
                        cactusPart.init();
                    }
                }
            }
        }

        // This flag is cleared only after every piece is placed. If an exception escapes earlier,
        // the next call still counts as the first.
        _firstLoad = false;
    }

    //converts a menu item descripiton to an actual menu item
    protected virtual TouchMenuItem menuItemFromDesc(MenuItemDesc desc, PlayState playState) {
        TouchMenuItem menuItem = null;
        GameObject newMenuItem;
        if(desc.name == "track") { //track
            newMenuItem = GameObject.Instantiate(playState.trackMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "dynamite") { //dynamite
            newMenuItem = GameObject.Instantiate(playState.dynamiteMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "bigdynamite") { //big dynamite
            newMenuItem = GameObject.Instantiate(playState.bigDynamiteMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "rope") { //rope
            newMenuItem = GameObject.Instantiate(playState.ropeMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "rock") { //rock
            newMenuItem = GameObject.Instantiate(playState.rockMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "carriage") { //carriage
            newMenuItem = GameObject.Instantiate(playState.carriageMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "boulder") { //boulder
            newMenuItem = GameObject.Instantiate(playState.boulderMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "redlight") { //red light
            newMenuItem = GameObject.Instantiate(playState.redLightMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "greenlight") { //green light
            newMenuItem = GameObject.Instantiate(playState.greenLightMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "switch") { //switch
            newMenuItem = GameObject.Instantiate(playState.switchMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "tntcarriage") { //dynamite carriage
            newMenuItem = GameObject.Instantiate(playState.dynamiteCarriageMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "emptycarriage") { //empty carriage
            newMenuItem = GameObject.Instantiate(playState.emptyCarriageMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "bouldercarriage") { //boulder carriage
            newMenuItem = GameObject.Instantiate(playState.boulderCarriageMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
        if(desc.name == "cactus") { //cactus
            newMenuItem = GameObject.Instantiate(playState.cactusMenuItem) as GameObject;
            menuItem = newMenuItem.GetComponent<TouchMenuItem>();
        }
 
        // quantity and price are set before init(), so the item starts with them. For descriptions
        // built by loadFromXml the price is 0, because that loader never sets it.
        menuItem.quantity = desc.quantity;
        menuItem.price = desc.price;
        menuItem.init();

        return menuItem;
    }

    //used by the distribution rules
    public virtual void spawnMoney(float x, float y, PlayState playState) {
        GameObject newMoney = GameObject.Instantiate(playState.moneyPrefab) as GameObject;
        newMoney.transform.parent = playState.transform;

        Money money = newMoney.GetComponent<Money>();
        money.x = x;
        money.y = y;
        money.init();
    }

    //loads the level from xml
    public virtual void loadFromXml(string xmlFileName) {
        //load the text
        TextAsset xmlFile = Resources.Load(xmlFileName, typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs or entities referenced by the text are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlFile.text);

        // Reset here so that a file without a tutorial attribute leaves no tutorial set from an
        // earlier load.
        _tutorialName = null;

        int actualWidth = 0;
        // If several width elements exist, the last one wins; with none, the width stays 0 and the
        // grids are empty. Integer division drops any partial tile, so 330 px gives 10 columns.
        foreach(XmlElement node in xmlDoc.GetElementsByTagName("width")) {
            actualWidth = Int32.Parse(node.FirstChild.InnerText);
        }
        _width = actualWidth / TILE_SIZE;

        int actualHeight = 0;
        foreach(XmlElement node in xmlDoc.GetElementsByTagName("height")) {
            actualHeight = Int32.Parse(node.FirstChild.InnerText);
        }
        // Height is derived the same way, and it also drives the y flip for every tile below.
        _height = actualHeight / TILE_SIZE;

        //set the arrays to empty and then fill them with the level data
        _bottomLayer = new PieceType[_width, _height];
        _midLayer = new PieceType[_width, _height];
        _topLayer = new PieceType[_width, _height];
        
        // Every cell starts as EMPTY_TYPE, so a cell with no tile creates nothing in
        // loadFromLevel.
        for(int i = 0; i < _width; i++) {
            for (int j = 0; j < _height; j++) {
                _bottomLayer[i, j] = PieceType.EMPTY_TYPE;
                _midLayer[i, j] = PieceType.EMPTY_TYPE;
                _topLayer[i, j] = PieceType.EMPTY_TYPE;
            }
        }

        //contains the menu item descriptions (desc not actual menu items!)
        _menuItems = new List<MenuItemDesc>();

        //parse the bottom layer tiles
        foreach(XmlElement layer in xmlDoc.GetElementsByTagName("bottom")) {
            //get its tiles
            XmlNodeList tiles = layer.GetElementsByTagName("tile");

            //create an corresponding piece for each tile
            foreach(XmlElement tile in tiles) {

                //get the normalized positions by dividing by 32
                int xPos = Int32.Parse(tile.GetAttribute("x")) / TILE_SIZE;
                // Pixel y 0 is the top row of the map. After the flip below, with _height 10, y=0
                // becomes row 9 and y=288 becomes row 0.
                int yPos = Int32.Parse(tile.GetAttribute("y")) / TILE_SIZE;

                //convert from top left origined to bottom left origined
                yPos = _height - yPos - 1;

                //get the piece type from the tile coordinates
                PieceType type = getType(Int32.Parse(tile.GetAttribute("tx")), Int32.Parse(tile.GetAttribute("ty")));

                //store in the array
                if(xPos >= 0 && xPos < _width && yPos >= 0 && yPos < _height) {
                    // Tiles that fall outside the grid after the flip are ignored; for example,
                    // y=320 with 10 rows gives row -1. A later tile for the same cell in this
                    // layer overwrites an earlier one, and a tile whose sheet coordinates getType
                    // does not know stores EMPTY_TYPE there.
                    _bottomLayer[xPos, yPos] = type;
                }
            }
        }

        //parse the middle layer tiles
        foreach (XmlElement layer in xmlDoc.GetElementsByTagName("mid")) {
            //get its tiles
            XmlNodeList tiles = layer.GetElementsByTagName("tile");

            //create an corresponding piece for each tile
            foreach(XmlElement tile in tiles) {

                //get the normalized positions by dividing by 32
                int xPos = Int32.Parse(tile.GetAttribute("x")) / TILE_SIZE;
                // The mid layer uses the same parsing and flip as the bottom layer, writing into
                // _midLayer.
                int yPos = Int32.Parse(tile.GetAttribute("y")) / TILE_SIZE;

                //convert from top left origined to bottom left origined
                yPos = _height - yPos - 1;

                //get the piece type from the tile coordinates
                PieceType type = getType(Int32.Parse(tile.GetAttribute("tx")), Int32.Parse(tile.GetAttribute("ty")));

                //store in the array
                if(xPos >= 0 && xPos < _width && yPos >= 0 && yPos < _height) {
                    _midLayer[xPos, yPos] = type;
                }
            }
        }

        //parse the top layer tiles
        foreach (XmlElement layer in xmlDoc.GetElementsByTagName("top")) {
            //get its tiles
            XmlNodeList tiles = layer.GetElementsByTagName("tile");

            //create an corresponding piece for each tile
            foreach(XmlElement tile in tiles) {

                //get the normalized positions by dividing by 32
                int xPos = Int32.Parse(tile.GetAttribute("x")) / TILE_SIZE;
                // The top layer uses the same parsing, writing into _topLayer; its pieces are
                // created last in each cell.
                int yPos = Int32.Parse(tile.GetAttribute("y")) / TILE_SIZE;

                //convert from top left origined to bottom left origined
                yPos = _height - yPos - 1;

                //get the piece type from the tile coordinates
                PieceType type = getType(Int32.Parse(tile.GetAttribute("tx")), Int32.Parse(tile.GetAttribute("ty")));

                //store in the array
                if(xPos >= 0 && xPos < _width && yPos >= 0 && yPos < _height) {
                    _topLayer[xPos, yPos] = type;
                }
            }
        }

        //add the basic tracks
        MenuItemDesc basicTrack = new MenuItemDesc();
        // A track entry is added to every level ahead of the settings items, with quantity and
        // price left at 0. A settings item of type track adds a second entry rather than replacing
        // this one.
        basicTrack.name = "track";
        _menuItems.Add(basicTrack);

        //parse the settings
        foreach(XmlElement element in xmlDoc.GetElementsByTagName("settings")) {
            //get the items
            XmlNodeList items = element.GetElementsByTagName("item");
            // Each item needs a type and a quantity attribute; a missing or non-numeric quantity
            // makes Int32.Parse throw.
            foreach(XmlElement item in items) {

                //get the name
                MenuItemDesc itemDesc = new MenuItemDesc();

                itemDesc.name = item.GetAttribute("type");
                itemDesc.quantity = Int32.Parse(item.GetAttribute("quantity"));

                //add to the eventual play state
                _menuItems.Add(itemDesc);
            }

            //get the money and time
            items = element.GetElementsByTagName("settings");
            // GetElementsByTagName searches descendants only. These values therefore come from
            // settings elements nested inside the outer one, not from the outer element's own
            // attributes, and if several are nested the last one wins.
            foreach(XmlElement node in items) {
                // money and time are required. GetAttribute returns an empty string for a missing
                // attribute, and int.Parse rejects it.
                _money = int.Parse(node.GetAttribute("money"));
                _time = int.Parse(node.GetAttribute("time"));

                //parse the tutorial name
                _tutorialName = node.GetAttribute("tutorial");
                // An absent attribute, which yields an empty string, and the literal none both
                // mean no tutorial; the poem below follows the same rule.
                if(_tutorialName == string.Empty || _tutorialName == "none") {
                    _tutorialName = null;
                }

                _poemName = node.GetAttribute("poem");
                if(_poemName == string.Empty || _poemName == "none") {
                    _poemName = null;
                }

                string seedStr = node.GetAttribute("seed");
                // The seed is optional. Without it, _randomSeed keeps its previous value, which is
                // 0 on a fresh Level. int.Parse throws on a non-numeric seed, and a seed of 0 is
                // stored but treated by loadFromLevel as no seed.
                if(seedStr != string.Empty) {
                    //we have the random seed
                    _randomSeed = int.Parse(seedStr);
                }

                string aristocratStr = node.GetAttribute("aristocratlevel");
                // bool.Parse accepts true or false in any letter case and throws on anything else.
                // An absent attribute leaves the flag unchanged; the villain flag below follows
                // the same rule.
                if(aristocratStr != string.Empty) {
                    _aristocratDamsels = bool.Parse(aristocratStr);
                }

                string villainStr = node.GetAttribute("villainlevel");
                if(villainStr != string.Empty) {
                    _villainLevel = bool.Parse(villainStr);
                }
            }
        }
    }

    //returns the type of tile based on the tile coordinates taken
    //from the tmx map file
    protected virtual PieceType getType(int tx, int ty) {
        PieceType type = PieceType.EMPTY_TYPE;

        if(tx == TRAIN_X) { //0
            if(ty == TRAIN_Y) { //0
                type = PieceType.TRAIN_TYPE;
            } if(ty == RIGHT_TRAIN_Y) { //1
                type = PieceType.RIGHT_TRAIN_TYPE;
            } if(ty == DOWN_TRAIN_Y) { //2
                type = PieceType.DOWN_TRAIN_TYPE;
            } if(ty == LEFT_TRAIN_Y) { //3
                type = PieceType.LEFT_TRAIN_TYPE;
            } if(ty == UP_TRAIN_Y) { //4
                type = PieceType.UP_TRAIN_TYPE;
            } if(ty == CARRIAGE_Y) { //5
                type = PieceType.CARRIAGE_TYPE;
            } if(ty == TNT_CARRIAGE_Y) { //6
                type = PieceType.TNT_CARRIAGE_TYPE;
            } if(ty == EMPTY_CARRIAGE_Y) { //7
                type = PieceType.EMPTY_CARRIAGE_TYPE;
            } if(ty == BOULDER_CARRIAGE_Y) { //8
                type = PieceType.BOULDER_CARRIAGE_TYPE;
            }

        } else if(tx == TRACK_X) { //1
            if(ty == HORIZONTAL_TRACK_Y) { //0
                type = PieceType.HORIZONTAL_TRACK_TYPE;
            } if(ty == VERTICAL_TRACK_Y) { //1
                type = PieceType.VERTICAL_TRACK_TYPE;
            } if(ty == NORTHWEST_TRACK_Y) { //2
                type = PieceType.NORTHWEST_TRACK_TYPE;
            } if(ty == NORTHEAST_TRACK_Y) { //3
                type = PieceType.NORTHEAST_TRACK_TYPE;
            } if(ty == SOUTHEAST_TRACK_Y) { //4
                type = PieceType.SOUTHEAST_TRACK_TYPE;
            } if(ty == SOUTHWEST_TRACK_Y) { //5
                type = PieceType.SOUTHWEST_TRACK_TYPE;
            }

        } else if(tx == WALL_X) { //2
            if(ty == ROCK_Y) { //0
                type = PieceType.ROCK_TYPE;
            } if(ty == MONEY_Y) { //1
                type = PieceType.MONEY_TYPE;
            } if(ty == BIG_DYNAMITE_Y) { //2
                type = PieceType.BIG_DYNAMITE_TYPE;
            } if(ty == BOULDER_Y) { //3
                type = PieceType.BOULDER_TYPE;
            } if(ty == RED_LIGHT_Y) { //4
                type = PieceType.RED_LIGHT_TYPE;
            } if(ty == GREEN_LIGHT_Y) { //5
                type = PieceType.GREEN_LIGHT_TYPE;
            } if(ty == SWITCH_Y) { //6
                type = PieceType.SWITCH_TYPE;
            } if(ty == CACTUS_Y) { // 7
                type = PieceType.CACTUS_TYPE;
            }

        } else if(tx == DAMSEL_X) { //3
            if(ty == DAMSEL_Y) { //0
                type = PieceType.DAMSEL_TYPE;
            } if(ty == TIED_DAMSEL_Y) { //1
                type = PieceType.TIED_DAMSEL_TYPE;
            } if (ty == VILLAIN_Y) { //2
                type = PieceType.VILLAIN_TYPE;
            }
        }

        return type;
    }

    /// <summary>
    /// Maps item names to a PieceType. It uses treasure for money and damseltied for the tied
    /// damsel, and track gives the horizontal piece. Any other name, including dynamite and rope,
    /// gives EMPTY_TYPE.
    /// </summary>
    public static PieceType typeFromName(string name) {
        switch(name) {
            case "rock":
                return PieceType.ROCK_TYPE;
            case "bigdynamite":
                return PieceType.BIG_DYNAMITE_TYPE;
            case "damsel":
                return PieceType.DAMSEL_TYPE;
            case "damseltied":
                return PieceType.TIED_DAMSEL_TYPE;
            case "treasure":
                return PieceType.MONEY_TYPE;
            case "track":
                return PieceType.HORIZONTAL_TRACK_TYPE;
            case "boulder":
                return PieceType.BOULDER_TYPE;
            case "redlight":
                return PieceType.RED_LIGHT_TYPE;
            case "greenlight":
                return PieceType.GREEN_LIGHT_TYPE;
            case "switch":
                return PieceType.SWITCH_TYPE;
            case "carriage":
                return PieceType.CARRIAGE_TYPE;
            case "tntcarriage":
                return PieceType.TNT_CARRIAGE_TYPE;
            case "bouldercarriage":
                return PieceType.BOULDER_CARRIAGE_TYPE;
            case "emptycarriage":
                return PieceType.EMPTY_CARRIAGE_TYPE;
            case "villain":
                return PieceType.VILLAIN_TYPE;
            case "cactus":
                return PieceType.CACTUS_TYPE;
            default:
                return PieceType.EMPTY_TYPE;

        }
    }

    /// <summary>
    /// Plain record of one menu entry from the XML, holding name, quantity and price;
    /// menuItemFromDesc turns it into a TouchMenuItem.
    /// </summary>
    protected class MenuItemDesc {
        public string name;
        public int quantity;
        public int price;

        public MenuItemDesc(string name, int price, int quantity) {
            this.name = name;
            this.price = price;
            this.quantity = quantity;
        }

        public MenuItemDesc() {

        }

        /// <summary>
        /// Hashing uses the name, so name must be set before the object is hashed.
        /// </summary>
        public override int GetHashCode() {
            return name.GetHashCode();
        }

        /// <summary>
        /// Equality is by name, except that carriage, emptycarriage and bouldercarriage all count
        /// as equal to one another, so looking up any of them finds the others. tntcarriage is not
        /// part of that group.
        /// </summary>
        public override bool Equals(object obj) {
            if(!(obj is MenuItemDesc))
                return false;
            if(name == "carriage" || name == "emptycarriage" || name == "bouldercarriage") {
                string tempName = (obj as MenuItemDesc).name;
                return tempName == "carriage" || tempName == "emptycarriage" || tempName == "bouldercarriage";
            }
            return name == (obj as MenuItemDesc).name;
        }
    }
}
