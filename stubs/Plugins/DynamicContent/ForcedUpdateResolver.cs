// Stand-in for the content downloader's forced-update answer (Zenmetor.DynamicContentPipeline.ForcedUpdateResolver); the stand-in downloader never hands one out.
namespace Zenmetor.DynamicContentPipeline
{
	public sealed class ForcedUpdateResolver
	{
		internal ForcedUpdateResolver()
		{
		}

		/// <summary>No pipeline runs in this build, so there is nothing to stop.</summary>
		public void StopPipeline()
		{
		}
	}
}
