public enum UnitTribe
{
}
