using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    /// <summary>
    /// The chosen render quality (0 low, 1 medium, 2 high). Choosing records the level; the 3D
    /// view takes it when Set3DViewQuality applies it.
    /// </summary>
    public class QualityManager
    {
        private static readonly QualityManager _instance = new QualityManager();

        public static QualityManager Instance
        {
            get { return _instance; }
        }

        public class QualityProperties
        {
            public int CurLevel;
        }

        public readonly QualityProperties Properties = new QualityProperties();

        private QualityManager()
        {
            Properties.CurLevel = QualitySettings.GetQualityLevel();
        }

        public void SetQualityLevel(int level)
        {
            Properties.CurLevel = level;
        }

        public void Set3DViewQuality()
        {
            QualitySettings.SetQualityLevel(Properties.CurLevel);
        }
    }
}
