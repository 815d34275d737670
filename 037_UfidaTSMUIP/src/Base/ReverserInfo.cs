/*
 * Pairs a name with a Direction that is either ASC or DESC.
 */
namespace Ufida.T.SM.UIP.Base
{
	public struct ReverserInfo
	{
		public enum Direction
		{
			ASC,
			DESC
		}

		public string name;

		public Direction direction;
	}
}
