using System;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
	/// <summary>
	/// Implementers must also implement IDataSource and IDisposable; Address is readable and
	/// settable.
	/// </summary>
	public interface IHartDataSource : IDataSource, IDisposable
	{ 
		/// <summary>
		/// HART device address for cluster communication.
		/// </summary>
		int Address { get; set; }
	}
}
