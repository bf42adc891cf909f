/*
 * Enumerations shared across the game: render states, input, players, sessions, zones, and entity
 * categories and types. Some enums give two names one value. CategoryEnum combines as bit flags.
 * CategoryEnum and typeEnum are written to JSON by name through StringEnumConverter.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Yargis
{
    public enum Achievement
    {
        None = 0,
        DestroyEnemyShip = 1,
        DestroyAsteroid = 2,
        DestroyMine = 3,
        DestroyPlanet = 4,
        CompleteMission = 5,
        CompleteRound = 6,
    }

    public enum ArithmeticRole
    {
        Addend = 0,
        Minuend = 1,
        Subtrahend = 2,
        Multiplier = 3,
        Dividend = 4,
        Divisor = 5,
        Exponent = 6,
        Assignment = 7,
    }

    public enum BlendStateEnum
    {
        Alpha = 0,
        Additive = 1,
        Opaque = 2,
        NonPremultiplied = 3,
    }

    /// <summary>
    /// Each member is its own power of two, so a category set is an OR of members: Weapon | Engine
    /// is 1 + 4 = 5, and None (0) means no category. The JSON form uses member names, not the
    /// number.
    /// </summary>
    [Flags]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CategoryEnum
    {
        None = 0,
        Weapon = 1,
        Armor = 2,
        Engine = 4,
        Utility = 8,
        Action = 16,
        ship = 32,
        bullet = 64,
        Item = 128,
        spaceBody = 256,
        graphics = 512,
        Zone = 1024,
    }

    public enum CenterTextLocation
    {
        Default = 0,
        /// <summary>
        /// Default and Center are the same value, 0, so a comparison against either name matches
        /// both.
        /// </summary>
        Center = 0,
        Top = 1,
        Bottom = 2,
    }

    public enum ColumnDisplayMode
    {
        Integer = 0,
        Text = 1,
        Money = 2,
        Percent = 3,
    }

    public enum ComponentCategory
    {
        Gameplay = 0,
        Graphics = 1,
        Audio = 2,
        Collision = 3,
    }

    public enum ContentSourceType
    {
        Content = 0,
        Path = 1,
        Literal = 2,
        PreLoaded = 3,
    }

    public enum DataLocation
    {
        Content = 0,
        Storage = 1,
        File = 2,
        Cache = 3,
    }

    public enum DepthStencilEnum
    {
        None = 0,
        Default = 1,
        DepthRead = 2,
    }

    public enum DistanceFunction
    {
        Constant = 0,
        Linear = 1,
        Squared = 2,
        Cubed = 3,
    }

    /// <summary>
    /// Zoom only focuses template-matched entities and player ships whose status is alive.
    /// </summary>
    public enum EntityStatus
    {
        alive = 0,
        destroyed = 1,
        inventory = 2,
        dead = 3,
    }

    public enum EventTrigger
    {
        Collision = 0,
        Update = 1,
        Draw = 2,
    }

    public enum GCSwitchMode
    {
        Default = 0,
        /// <summary>
        /// Default and InGame are the same value, 0, so the two names are interchangeable.
        /// </summary>
        InGame = 0,
        Frame = 1,
        Never = 2,
    }

    public enum GameState
    {
        Setup = 0,
        Game = 1,
        Results = 2,
    }

    public enum GameplayAction
    {
        none = 0,
        fireWeapon1 = 1,
        fireWeapon2 = 2,
        fireWeapon3 = 3,
        fireWeapon4 = 4,
        rotateLeft = 5,
        rotateRight = 6,
        moveForward = 7,
        moveBackward = 8,
        moveLeft = 9,
        moveRight = 10,
        boost = 11,
        brake = 12,
        pause = 13,
        showScores = 14,
        chat = 15,
        zoomOut = 16,
        zoomIn = 17,
    }

    public enum InputComboType
    {
        Simultaneous = 0,
        Sequential = 1,
    }

    public enum InputStage
    {
        During = 0,
        Start = 1,
        End = 2,
        Any = 3,
    }

    public enum InterpolationType
    {
        Lerp = 0,
        Cubic = 1,
        CatmullRom = 2,
    }

    public enum Mixing
    {
        Game = 0,
        Music = 1,
        Interface = 2,
        Message = 3,
    }

    /// <summary>
    /// Zoom uses Local to restrict a network client's focus to locally owned entities when
    /// NetZoomFocusLocal is on.
    /// </summary>
    public enum NetLocation
    {
        Local = 0,
        Network = 1,
    }

    public enum PlayerType
    {
        Human = 0,
        AI = 1,
        Observer = 2,
    }

    public enum RasterizerStateEnum
    {
        Default = 0,
        NoCull = 1,
    }

    /// <summary>
    /// Bit flags: All = 7 is Constant | Speed | Acceleration; Radial_Deg stands for the rotation.
    /// </summary>
    public enum RateType
    {
        /// <summary>
        /// Constant, Speed and Acceleration occupy bits 1, 2 and 4, so members combine with bitwise
        /// OR even though the enum has no Flags attribute.
        /// </summary>
        None = 0,
        Constant = 1,
        Speed = 2,
        Acceleration = 4,
        /// <summary>
        /// Radial_Deg uses bit 8, outside All, so masking a value with All drops Radial_Deg. For
        /// example, (Speed | Radial_Deg) &amp; All leaves Speed, which is 2.
        /// </summary>
        All = 7,
        /// <summary>The rotation (orientation and rotation speed).</summary>
        Radial_Deg = 8,
    }

    public enum RelationshipType
    {
        Self = 0,
        Parent = 1,
        Children = 2,
        All = 3,
    }

    public enum SelectorLogic
    {
        All = 0,
        Any = 1,
    }

    public enum SoundTag
    {
        ButtonPress = 0,
        PlayerSpawn = 1,
        RoundStart = 2,
        RoundEnd = 3,
    }

    public enum SpawnFacing
    {
        Random = 0,
        Center = 1,
        Right = 2,
        Left = 3,
        Top = 4,
        Bottom = 5,
        NoChange = 6,
    }

    public enum ZoneType
    {
        Box = 0,
        Circle = 1,
    }

    /// <summary>
    /// Values fall into numeric bands: ship parts from 300, weapons and shots from 200, space
    /// bodies from 500, pickups and traps from 600. JSON stores the member name, so renaming a
    /// member changes saved data, while renumbering leaves the JSON form unchanged.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum typeEnum
    {
        none = 0,
        ship = 300,
        turret = 301,
        engine = 310,
        spaceFoldingEngine = 320,
        shieldGenerator = 330,
        armor = 340,
        communications = 350,
        lifeSupport = 360,
        shortRangeSensors = 370,
        longRangeSensors = 375,
        computer = 380,
        powerStorage = 390,
        /// <summary>
        /// Numerically cooling (365) sits between lifeSupport (360) and shortRangeSensors (370),
        /// despite being listed after powerStorage.
        /// </summary>
        cooling = 365,
        cargoContainer = 150,
        food = 100,
        boosterSmooth = 101,
        boosterBurst = 102,
        laserWeapon = 200,
        laser = 201,
        gatlingWeapon = 202,
        gatlingBullet = 203,
        fire = 240,
        missileWeapon = 210,
        missile = 211,
        guidedMissileWeapon = 215,
        guidedMissile = 216,
        pulseWeapon = 220,
        pulse = 221,
        autoBolt = 225,
        waveWeapon = 230,
        wave = 231,
        planet = 500,
        building = 501,
        blackHole = 510,
        asteroid = 550,
        wall = 570,
        destroyableWall = 575,
        navigationalWall = 576,
        teamWall = 577,
        health = 600,
        energy = 601,
        damage = 602,
        invincibility = 603,
        galaxyCannon = 604,
        galaxyBlast = 605,
        trapDeployer = 610,
        trapMine = 611,
        electroNet = 612,
        wallDrop = 616,
        /// <summary>
        /// Random (613) falls numerically between electroNet (612) and wallDrop (616).
        /// </summary>
        Random = 613,
        flag = 650,
        coin = 660,
        corpse = 731,
        starfield = 732,
        tileback = 733,
        freeQuad = 734,
    }
}
