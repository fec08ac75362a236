public enum TYPE_OS
{
}
