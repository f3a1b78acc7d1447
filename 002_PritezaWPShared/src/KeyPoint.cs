/*
 * Nine anchor points of a rectangle: eight run clockwise around the edge from TopLeft at zero,
 * then Middle is 8.
 */
namespace Priteza.WP.Shared
{
    public enum KeyPoint
    {
        TopLeft = 0, 

        TopMiddle = 1, 

        TopRight = 2, 

        MiddleRight = 3, 

        BottomRight = 4, 

        BottomMiddle = 5, 

        BottomLeft = 6, 

        MiddleLeft = 7, 

        Middle = 8
    }
}
