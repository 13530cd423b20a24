/*
 * Paired encrypt and decrypt methods that turn strings, login data, cookies and Azure AD config
 * into byte arrays and back. Each Decrypt method takes the output of its matching Encrypt method.
 */
using System.Net;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

public interface IDataEncryptionServiceContract
{
	byte[] Encrypt(string data);

	byte[] EncryptLoginData(OpenIdLoginData loginData);
	byte[] EncryptCookies(CookieCollection cookies);

	byte[] EncryptAzureAdConfig(IAzureAdConfig config);

	string Decrypt(byte[] encryptedData, bool tryLegacy = true);

	OpenIdLoginData DecryptLoginData(byte[] encryptedLoginData);
	CookieCollection DecryptCookies(byte[] encryptedCookies);

	IAzureAdConfig DecryptAzureAdConfig(byte[] encryptedConfig);
}
