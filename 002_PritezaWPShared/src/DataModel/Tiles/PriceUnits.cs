namespace Priteza.WP.Shared.DataModel.Tiles
{
    /// <summary>
    /// Defines price units of materials.
    /// </summary>
    public enum PriceUnits
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = 0, 

        /// <summary>
        /// Piece.
        /// </summary>
        Piece = 1, 

        /// <summary>
        /// Metric square.
        /// </summary>
        SqMeter = 2, 

        /// <summary>
        /// Metric liner.
        /// </summary>
        LinMeter = 3, 

        /// <summary>
        /// Set.
        /// </summary>
        Set = 4, 

        /// <summary>
        /// Board.
        /// </summary>
        Board = 5, 

        /// <summary>
        /// Imperial square.
        /// </summary>
        SqFoot = 6, 

        /// <summary>
        /// Imperial liner.
        /// </summary>
        LinFoot = 7
    }
}
