/*
 * Gets a Stream by name, keeping callers unaware of where the data comes from.
 */
using System.IO;

namespace Zenmetor.Localization
{
	public interface IStreamGetter
	{
		Stream GetStream(string name);
	}
}
