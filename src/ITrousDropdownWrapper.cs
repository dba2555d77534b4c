/// <summary>
/// Dropdown wrapper contract: a TrousHole and index, its selected value, and correctness.
/// </summary>
public interface ITrousDropdownWrapper
{
    TrousHole hole { get; set; }
    int index { get; set; }
    bool IsCorrect();
    string GetSelectedValue();
}

[System.Serializable]
public class TrousHole
{
}
