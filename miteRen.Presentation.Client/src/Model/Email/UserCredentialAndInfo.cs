/*
 * Holds a Google OAuth2 user credential together with its user info; both are set once by the
 * constructor and cannot be replaced afterwards.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Oauth2.v2.Data;

namespace miteRen.Presentation.Client.Model.Email;

public class UserCredentialAndInfo
{
	public UserCredentialAndInfo(UserCredential credential, Userinfo info)
	{
		Credential = credential;
		Info = info;
	}

	public UserCredential Credential { get; }
	public Userinfo Info { get; }
}
