/*
 * Exception with an optional message, carrying nothing beyond what Exception itself provides.
 */
using System;

namespace DeviceApp.Model.SyvoTor
{

	/// <summary>
	/// サーバーからの認証結果エラーを受け取ったときにスローする例外です。
	/// </summary>
	public class AuthorizationException : Exception
	{

		public AuthorizationException()
		{
		}

		public AuthorizationException(string message) : base(message)
		{
		}
	}
}
