public enum UnitBuffType
{
}
