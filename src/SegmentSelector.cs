/// <summary>
/// One shared selected segment id for the whole program, null until assigned.
/// </summary>
public static class SegmentSelector
{
    public static string SelectedSegmentId;
}
