namespace testBallGame1
{
    /// <summary>
    /// These are the stages of a turn. L_BALLMOVE starts only after the players have finished
    /// moving.
    /// </summary>
    enum LevelType
    {
        /// <summary>
        /// 状态
        /// </summary>
        L_STATE,
        /// <summary>
        /// 球员移动
        /// </summary>
        L_PLAYERMOVE,
        /// <summary>
        /// 球移动（球员移动完毕）
        /// </summary>
        L_BALLMOVE,
        /// <summary>
        /// 电脑运算
        /// </summary>
        L_COMPUTE,
        /// <summary>
        /// 比赛结束
        /// </summary>
        L_END,
    }
}
