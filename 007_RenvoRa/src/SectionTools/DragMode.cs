namespace SectionTools
{
    /// <summary>
    /// What a left drag in SectionSelectTool acts on: the whole section, a line's endpoint, or the
    /// view when it started on blank canvas.
    /// </summary>
    internal enum DragMode
    {
        OnSection,
        LineEndpoint,
        AtBlankArea
    }
}
