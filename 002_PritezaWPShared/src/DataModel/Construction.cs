namespace Priteza.WP.Shared.DataModel
{
	//konstrukcja - moze sie skladac ze scian, okien, otworow i pozwala latwo sie dostac do wiekszej liczby powtarzajacych sie elementow
	public abstract class Construction
    {
        /// <summary>
        /// Every face that belongs to the construction; MainFace is the one used as its primary
        /// face.
        /// </summary>
        public abstract ConstructionFace[] AllFaces { get; }
        public abstract ConstructionFace MainFace { get; }
    }
}
