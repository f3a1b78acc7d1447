namespace FrontEnd.UnityGL
{
    /// <summary>
    /// Where a glyph stands in the run of glyphs of one text: the renderer switches to the font
    /// material at the first glyph and back at the last, and a single glyph does both.
    /// </summary>
    public enum BatchStatus
    {
        Begin,
        Middle,
        End,
        OneChar
    }
}
