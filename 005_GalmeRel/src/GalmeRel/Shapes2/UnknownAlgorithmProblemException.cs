/*
 * Signals an algorithm failure with no specific cause. It passes 0 to the base constructors and
 * supplies an empty string as its construction code.
 */
using System;

namespace GalmeRel.Shapes2
{
	public class UnknownAlgorithmProblemException : AlgorithmProblemException
	{
		public UnknownAlgorithmProblemException()
			: base(0f){}

		public UnknownAlgorithmProblemException(Exception exception)
			: base(0, exception){}

		public UnknownAlgorithmProblemException(string message)
			: base(message) { }

		protected override string MakeEntitiesConstructionCodeImpl()
		{
			return string.Empty;
		}
	}
}
