namespace AutoWeighingSystem.UserControls.uc
{
    /// <summary>
    /// 列表行样式：DownSide 为列表最后一行，封底边框
    /// </summary>
    public enum UserControlStyles
    {
        None,
        DownSide
    }

    /// <summary>
    /// 排程行颜色：等待、生产中、已完成；None 保持原色
    /// </summary>
    public enum WoScheduleColor
    {
        None,
        Waiting,
        Running,
        Finished
    }
}
