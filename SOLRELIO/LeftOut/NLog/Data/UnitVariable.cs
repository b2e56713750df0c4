/*
 * EnumVariable subtype that adds no behavior, so its enumeration is resolved the same way.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;

namespace SOLRELIO.Data
{
	public class UnitVariable : EnumVariable
	{
		
		public UnitVariable(string name, IDevice device) : base(name, device)
		{
				
		}
	}
}
