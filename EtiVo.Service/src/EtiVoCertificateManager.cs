/*
 * Supplies a certificate policy whose check returns true for every server certificate; the problem
 * code, certificate and request are not examined.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

using EtiVo.Service.Addin;


namespace EtiVo.Service
{
	internal class EtiVoCertificateManager : ICertificatePolicy {

		internal EtiVoCertificateManager()
		{
		}

		public bool CheckValidationResult(ServicePoint sp, X509Certificate cert, WebRequest req, int problem)
		{
			return true;
		}
	}
}
