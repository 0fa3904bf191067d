using System.IO;
using System.Text;
using System.Xml;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	public class ClientTests
	{
		[Fact]
		public void UrlPairsConcatenateIntoAQueryString()
		{
			Assert.Equal("SHOWNAME=a%26b&SOURCE=x&", EtiVoServer.UrlPair("SHOWNAME", "a&b") + EtiVoServer.UrlPair("SOURCE", "x"));
		}
	}
}
