/*
 * Variable subtype that adds no behavior; construction and initialization are entirely the base
 * class's.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;

namespace SOLRELIO.Data
{
	public class FixedVariable : Variable
	{
		
		public FixedVariable(string name, IDevice device) : base(name, device)
		{
				
		}
	}
}
