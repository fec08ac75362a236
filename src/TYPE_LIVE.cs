public enum TYPE_LIVE
{
}
