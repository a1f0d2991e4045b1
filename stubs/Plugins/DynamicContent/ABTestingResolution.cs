// Stand-in for the A/B testing answer (Zenmetor.ABTesting.ABTestingResolution): the variant id and its named values.
using System.Collections.Generic;

namespace Zenmetor.ABTesting
{
	public class ABTestingResolution
	{
		public string VariantId { get; set; }

		public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
	}
}
