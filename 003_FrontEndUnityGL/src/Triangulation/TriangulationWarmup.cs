using System.Collections;
using UnityEngine;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Utils.Logging;
using GalmeRel;

namespace FrontEnd.UnityGL.Triangulation
{
  /// <summary>
  /// This class is used to warm-up triangulation algorithm.
  /// </summary>
  public class TriangulationWarmup : MonoBehaviour
  {
    /// <summary>
    /// Static, so the warmup runs once per app domain even if several components or scene loads
    /// call Awake.
    /// </summary>
    private static bool firstStart = true;

    /// <summary>
    /// Executes on <see cref="MonoBehaviour"/> Awake event.
    /// </summary>
    public void Awake()
    {
      if (firstStart)
      {
        StartCoroutine(WarmupProcess());
        firstStart = false;
      }
    }

    private IEnumerator WarmupProcess()
    {
      ViLogger.Trace("Warming up Triangulator...");
      // Does 10 warmup calls per frame over 1000 frames, which spreads the work out instead of
      // blocking one frame.
      for (var i = 0; i < 1000; i++)
      {
        for (var j = 0; j < 10; j++)
        {
          Triangulation2D.Warmup();
        }

        //We don't want to make the UI freeze while we are warming up. Therefore we wait for the end of the frame.
        yield return new WaitForEndOfFrame();
      }

      ViLogger.Trace("Triangulation warmup finished!");
    }
  }
}
