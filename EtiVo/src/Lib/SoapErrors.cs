/*
 * Static holder for the ServiceDown XML qualified name; its private constructor prevents
 * instances.
 */
using System.Xml;
namespace EtiVo.Lib
{
	public class SoapErrors
	{
		private SoapErrors()
		{
		}

		public static readonly XmlQualifiedName ServiceDown = new XmlQualifiedName( "ServiceDown" );		
	}
}
