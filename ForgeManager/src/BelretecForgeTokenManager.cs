using System;
using Autodesk.Forge;
using Autodesk.Forge.Client;
using Autodesk.Forge.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenbeTo;
using System.IO;

namespace ForgeManager
{
	/// <summary>
	/// Access token manager used to obtain access token through 3leg authentication.
	/// Access token will be reused until it expired.
	/// All three legged API APIs use this single instance.
	/// This singleton class has a lazily created instance property.
	/// </summary>
	public sealed class BelretecForgeTokenManager
	{
		#region public members

		//Autodesk Forge CDT WebAPI app
		/// <summary>
		/// Login requrest token, will return with token
		/// </summary>
		public static readonly string FORGE_REQUEST_TOKEN = "token";
		/// <summary>
		/// Forge access token
		/// </summary>
		public static readonly string FORGE_ACCESS_TOKEN = "access_token";
		/// <summary>
		/// Forge token expiration
		/// </summary>
		public static readonly string FORGE_TOKEN_EXPIRES = "expires_in";
		/// <summary>
		/// Forge login authentication code
		/// </summary>
		public static readonly string FORGE_REQUEST_AUTHORIZATION_CODE = "authorization_code";
		/// <summary>
		/// Forge login client credentials
		/// </summary>
		public static readonly string FORGE_REQUEST_CLIENT_CREDENTIALS = "client_credentials";
		/// <summary>
		/// Forge login refresh token
		/// </summary>
		public static readonly string FORGE_REQUEST_REFRESH_TOKEN = "refresh_token";

		/// <summary>
		/// The single instance of this singleton class.
		/// </summary>
		public static BelretecForgeTokenManager Instance
		{
			get
			{
				// The instance is created lazily on first access, which runs the environment
				// selection in the constructor.
				if (_instance == null)
				{
					// Instances created by noncreational constructor
					_instance = new BelretecForgeTokenManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Check whether the access token valid and the instance is logged in
		/// </summary>
		/// <returns></returns>
		public bool IsLoggedIn()
		{
			// Compares against local time, so AccessTokenDueTime must be set in local time, not
			// UTC. An empty token or a due time not in the future both count as logged out.
			return !string.IsNullOrEmpty(accessToken) && DateTime.Now < tokenExpireTime;
		}

		/// <summary>
		/// OAuth login URL for customer login
		/// </summary>
		public string OauthUrl
		{
			get
			{
				// Asks for response type "token", so the sign-in redirect returns the access token
				// itself rather than a code to exchange. The address is rebuilt on every read from
				// the current client id, callback URL and read/write data scopes.
				return _threeLeggedApi.Authorize(clientId, FORGE_REQUEST_TOKEN, callbackUrl, _3legScope, null);
			}
		}

		/// <summary>
		/// Login authentication code
		/// </summary>
		public string AuthenticationCode { get; set; }

		private string _emailId;
		private string _myId;
		private string _userName = string.Empty;
		private dynamic _myInfo;
		private string _profileImageSizeX40Url;
		private string _profileImageSizeX80Url;
		private string _profileImageSizeX360;
		private string _profileImageSizeX360Url;

		// Forge access token expire time.
		private DateTime tokenExpireTime;

		/// <summary>
		/// The hyperlink of my user profile page.
		/// </summary>
		public string MyProfilePage
		{
			get
			{
				// Reading UserName may trigger the profile request. If no name is available, the
				// profile page address is built with an empty user segment.
				return String.Format(_profilePageFormat, UserName);
			}
		}

		/// <summary>
		/// The logout URL of my user account.
		/// </summary>
		public string MyLogoutUrl { get; private set; }


		/// <summary>
		/// access token
		/// </summary>
		public string AccessToken { 
			get { return accessToken; }
			set { accessToken = value; } 
		}
		/// <summary>
		/// token expire time
		/// </summary>
		public DateTime AccessTokenDueTime { 
			get { return tokenExpireTime; }
			set { tokenExpireTime = value; }
		}
		/// <summary>
		/// The user id of my user account.
		/// </summary>
		public string MyId
		{
			get
			{
				if (string.IsNullOrEmpty(_myId))
				{
					if (MyInfo != null)
					{
						// The id is stored lower-cased; compare against it case-insensitively or
						// lower-case the other side.
						_myId = ((string)MyInfo.userId).ToLower();
					}
				}
				return _myId;
			}
		}

		/// <summary>
		/// The email address of my user account.
		/// </summary>
		public string EmailId
		{
			get
			{
				if (string.IsNullOrEmpty(_emailId))
				{
					if (MyInfo != null)
					{
						// Cached once non-empty, so a later sign-in as another user still returns
						// this value until RefreshProfile clears it.
						_emailId = (string)MyInfo.emailId;
					}
				}
				return _emailId;
			}
		}

		/// <summary>
		/// Refresh current logged in customer's profile.
		/// </summary>
		/// <remarks>
		/// Use this method when customer login again but the profile has been initialized.
		/// If the profile had not been initialized, this method is not necessary.
		/// Example: <see cref="UserName"/>
		/// </remarks>
		/// <exception cref="ApiException">Throw when http response error.</exception>
		public void RefreshProfile()
		{
			// Replaces the cached profile and user name, and clears the id, email and picture
			// values, so that their getters read them from the new profile. Unlike MyInfo, a
			// failed request here throws to the caller.
			InformationalApi infoApi = new InformationalApi(_threeLeggedApi.GetBasePath());
			infoApi.Configuration.AccessToken = Instance.AccessToken;
			_myInfo = infoApi.AboutMe();
			_userName = (string)_myInfo.userName;
			_myId = _emailId = _profileImageSizeX40Url = _profileImageSizeX80Url = _profileImageSizeX360 = _profileImageSizeX360Url = null;
		}

		/// <summary>
		/// Get the nick name of the logged in Customer.
		/// </summary>
		/// <remarks>
		/// Ensure login before using this method.
		/// Example: <see cref="RefreshProfile"/>
		/// </remarks>
		public string UserName
		{
			get
			{
				if (string.IsNullOrEmpty(_userName))
				{
					if (MyInfo != null)
					{
						_userName = (string)MyInfo.userName;
					}
				}

				return _userName;
			}
		}

		/// <summary>
		/// The profile image for size 40 x 40. The default format is png.
		/// </summary>
		public string profileImageSizeX40Url
		{
			get
			{
				if (string.IsNullOrEmpty(_profileImageSizeX40Url))
				{
					if (MyInfo != null)
					{
						dynamic images = MyInfo.profileImages;
						if (images != null)
						{
							_profileImageSizeX40Url = (string)images.sizeX40;
						}
					}
				}
				return _profileImageSizeX40Url;
			}
		}

		/// <summary>
		/// The profile image for size 80 x 80. The default format is png.
		/// </summary>
		public string profileImageSizeX80Url
		{
			get
			{
				if (string.IsNullOrEmpty(_profileImageSizeX80Url))
				{
					if (MyInfo != null)
					{
						dynamic images = MyInfo.profileImages;
						if (images != null)
						{
							_profileImageSizeX80Url = (string)images.sizeX80;
						}
					}
				}
				return _profileImageSizeX80Url;
			}
		}

		/// <summary>
		/// The file path of profile image for size 360 x 360. The default format is png.
		/// </summary>
		/// <remarks>
		/// Ensure that the file is a .png file before using it.
		/// </remarks>		
		public string profileImageSizeX360
		{
			get
			{
				// You need to call SaveToPngImage to save the profile image into PNG format before using it.
				// Because the downloaded image data is JPEG format, not PNG.
				// If your UI support JPEG format, you can use profileImageSizeX360Url.
				// Example: UI using Windows Forms, BitMap.Save method support PNG and JPEG.
				// Example: UI using WPF, BitmapEncoder doesn't support JPEG, so you must save to PNG image at first.
				// Delete this file after using it.
				if (string.IsNullOrEmpty(_profileImageSizeX360))
				{
					if (MyInfo != null)
					{
						dynamic images = MyInfo.profileImages;
						if (images != null)
						{
							string url = (string)images.sizeX360;
							if (url != null)
							{
								// Each attempt writes a new temp file: the user name plus a
								// 32-character hex Guid. The path is kept only if the file exists.
								// SaveImage swallows every error, so checking for the file is the
								// only sign that the download and conversion worked.
								string temporaryPath = Path.Combine(Path.GetTempPath(), "CEDT." + this.UserName + Guid.NewGuid().ToString("N") + ".png");
								SaveToPngImage(url, temporaryPath);
								if (File.Exists(temporaryPath))
								{
									_profileImageSizeX360 = temporaryPath;
								}
							}
						}
					}
				}
				return _profileImageSizeX360;
			}
		}

		/// <summary>
		/// The profile image for size 360 X 360. The format may be PNG or JPEG.
		/// </summary>
		public string profileImageSizeX360Url
		{
			get
			{
				// The default format for this Url is JPEG.
				if (string.IsNullOrEmpty(_profileImageSizeX360Url))
				{
					if (MyInfo != null)
					{
						dynamic images = MyInfo.profileImages;
						if (images != null)
						{
							_profileImageSizeX360Url = (string)images.sizeX360;
						}
					}
				}
				return _profileImageSizeX360Url;
			}
		}


		/// <summary>
		/// Save remote image to local PNG image
		/// </summary>
		/// <param name="imageUrl">The image file URL.</param>
		/// <param name="filename">The absolutely path of save file.</param>
		public static void SaveToPngImage(string imageUrl, string filename)
		{
			SaveImage(imageUrl, filename, System.Drawing.Imaging.ImageFormat.Png);
		}

		/// <summary>
		/// Save remote image to local specified format image
		/// </summary>
		/// <param name="imageUrl">The image file URL.</param>
		/// <param name="filename">The absolutely path of save file.</param>
		/// <param name="format">The format of saved file.</param>
		public static void SaveImage(string imageUrl, string filename, System.Drawing.Imaging.ImageFormat format)
		{
			// Any failure in download, decode or save is ignored. When that happens no file is
			// written, and the caller must not assume one exists.
			try
			{
				using (System.Net.WebClient webClient = new System.Net.WebClient())
				using (System.IO.Stream stream = webClient.OpenRead(imageUrl))
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
				{
					if (null != bitmap)
					{
						bitmap.Save(filename, format);
					}

					stream.Flush();
				}
			} 
			catch
			{
				// Ignore the exceptions
			}
		}

		#endregion

		#region Private members
		/**
		 * prevent instantiation
		 */
		BelretecForgeTokenManager() {
			string environment = "ProductionAPIBasePath";
			string defaultForgeBasePath = "https://developer.api.autodesk.com/";
			clientId = "<FORGE_CLIENT_ID>";
			MyLogoutUrl = "https://accounts.autodesk.com/Authentication/LogOut";
			_profilePageFormat = "https://accounts.autodesk.com/users/{0}/view";
			// Dev and staging each switch the API host, client id, profile page and logout URL
			// together. Any other environment keeps the production values set above.
			switch (environment)
			{
				case ("DevAPIBasePath"):
					defaultForgeBasePath = "https://developer-dev.api.autodesk.com/";
					clientId = "<FORGE_DEV_CLIENT_ID>";

					_profilePageFormat = "https://accounts-dev.autodesk.com/users/{0}/view";
					MyLogoutUrl = "https://accounts-dev.autodesk.com/Authentication/LogOut";
					break;
				case ("StagingAPIBasePath"):
					defaultForgeBasePath = "https://developer-stg.api.autodesk.com/";
					clientId = "<FORGE_STAGING_CLIENT_ID>";

					MyLogoutUrl = "https://accounts-staging.autodesk.com/Authentication/LogOut";
					_profilePageFormat = "https://accounts-staging.autodesk.com/users/{0}/view";
					break;
			}

			// InformationalApi takes its base path from this client, so profile requests go to the
			// same environment as sign-in.
			_threeLeggedApi = new ThreeLeggedApi(defaultForgeBasePath);
			// The OAuth redirect must match the callback registered for the client id, or the
			// sign-in page rejects the request.
			callbackUrl = "http://127.0.0.1:80";
		}

		/// <summary>
		/// Fetches the profile once with the token current at that moment and keeps it. On failure
		/// the error is logged and null is returned, so the getters return null and the next read
		/// tries again.
		/// </summary>
		dynamic MyInfo
		{
			get
			{
				// Prepare myInfo
				if (_myInfo == null) 
				{
					InformationalApi infoApi = new InformationalApi(_threeLeggedApi.GetBasePath());
					infoApi.Configuration.AccessToken = Instance.AccessToken;
					try
					{
						_myInfo = infoApi.AboutMe();
					}
					catch (Exception ex)
					{
						GlobLogger.WriteExceptionLog(string.Format("Failed to get customer profile. The debug information is: \n\t{0}", ex.Message));
					}
				}
				return _myInfo;
			}
		}

		static BelretecForgeTokenManager _instance = null;
		String accessToken { get; set; }


		/// <summary>
		/// Forge OAuth API client ID
		/// </summary>
		string clientId { get; set; }

		/// <summary>
		/// Forge OAuth API call back URL
		/// </summary>
		string callbackUrl { get; set; }

		/// <summary>
		/// Total scopes
		/// </summary>
		static readonly Scope[] _3legScope = new Scope[] {Scope.DataRead , Scope.DataWrite};


		String _profilePageFormat;

		ThreeLeggedApi _threeLeggedApi;

		#endregion
	}
}
