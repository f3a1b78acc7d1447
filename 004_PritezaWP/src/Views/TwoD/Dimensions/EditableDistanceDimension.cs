/*
 * Declares an empty public class with no fields or methods.
 */
namespace Priteza.WP.Views.TwoD.Dimensions
{
  public class EditableDistanceDimension
  {
  }
}
