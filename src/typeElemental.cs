public enum typeElemental
{
}
