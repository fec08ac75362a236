public enum TYPE_LANGUAGE
{
}
