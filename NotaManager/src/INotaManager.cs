/*
 * Contract to log in and out, to fetch a Script given a callback taking a double, and to post one
 * new translation or a list of them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NotaManager
{
	public interface INotaManager
	{
		Task<LoginResult> Login(string username, string password);

		void Logout();

		Task<Script> GetTranslation(Action<double> callback);

		Task Post(NewTranslation translation);

		void Post(List<NewTranslation> translations);
	}
}
