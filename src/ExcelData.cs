/// <summary>
/// One parsed sheet row: the level a ring count starts at, and that count.
/// </summary>
public class ExcelData
{
    public int StartLevel;
    public int RingsCount;
}
