public enum TYPE_COUNTRY
{
}
