namespace Views
{
    public enum ChartScaleClass
    {
        Small,
        Large
    }
}
