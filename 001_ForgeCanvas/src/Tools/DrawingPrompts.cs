namespace ForgeCanvas.Tools {

    /// <summary>
    /// The command line's wording while a tool from this family is collecting points. It is data and
    /// it has defaults, so a tool needs no setup.
    /// </summary>
    public sealed record DrawingPrompts {
        /// <summary>
        /// Shown when no point has been collected yet.
        /// </summary>
        public string FirstPoint { get; init; } = "Specify the first point.";
        public string NextPoint { get; init; } = "Specify the next point or type a length. Press Enter to finish.";
        /// <summary>
        /// Used by RectangleTool for its second corner in place of NextPoint.
        /// </summary>
        public string OppositeCorner { get; init; } = "Specify the opposite corner or type @width,height.";
    }
}
