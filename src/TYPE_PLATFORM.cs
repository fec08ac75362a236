public enum TYPE_PLATFORM
{
}
