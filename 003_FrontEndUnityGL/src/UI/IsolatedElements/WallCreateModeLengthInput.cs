/*
 * Declares an empty MonoBehaviour with no state or behaviour of its own.
 */
using Priteza.WP.Drawing.Shapes;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class WallCreateModeLengthInput : MonoBehaviour
    {
    }
}
