namespace ColoredCrossroads
{
    public enum PlayRules
    {
        A,
        B,
        C,
        D,
        E,
        F
    }

    /// <summary>
    /// The name is part of the resource paths, e.g. Configs/Zoo/Level/3/playground.
    /// </summary>
    public enum WorldType
    {
        Zoo
    }

    public enum GameState
    {
        OnIdle,
        Walking,
        WalkingReverse,
        OtherProcess
    }

    public enum StuffType
    {
        Owl,
        Mole,
        Pigeons
    }

    /// <summary>
    /// The name is sent with "speed-stick-click".
    /// </summary>
    public enum SpeedStickState
    {
        OFF,
        ON
    }

    /// <summary>
    /// Values are Thomas's Animator "Direction" codes. CCRepreEngine writes the walking names,
    /// ThomasHandler reads the screen names: Forward is UP and Backward is DOWN.
    /// </summary>
    public enum Directions
    {
        UP = 0,
        RIGHT = 1,
        DOWN = 2,
        LEFT = 3,
        Forward = UP,
        Right = RIGHT,
        Backward = DOWN,
        Left = LEFT
    }

    public enum WalkMode
    {
        NORMAL,
        FAST
    }

    /// <summary>
    /// Slot of a route panel command: the first, one inside, or the last.
    /// </summary>
    public enum CommandType
    {
        FIRST,
        INSIDE,
        LAST
    }

    public enum CommandButtonType
    {
        DESTINATION,
        CROSSROAD
    }

    public enum ArrowHandlerType
    {
        Left,
        Right
    }

    /// <summary>
    /// InsideNode sets the Polish names from the config ("horizontalny", otherwise pionowy);
    /// CCRepreEngine reads the English ones.
    /// </summary>
    public enum BridgeTypeE
    {
        None,
        Horizontal,
        Vertical,
        Horizontalny = Horizontal,
        Pionowy = Vertical
    }
}
