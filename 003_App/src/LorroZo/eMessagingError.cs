namespace LorroZo
{
    public enum eMessagingError
    {
        InvalidEnum
    }
}
