/*
 * Variable whose Initialize also caches the enumeration named in its definition, fetched from the
 * device after the base class has loaded that definition.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;

namespace SOLRELIO.Data
{
	public class EnumVariable : Variable
	{
		
		public EnumVariable(string name, IDevice device) : base(name, device)
		{
		}
		
		public override void Initialize()
		{
			base.Initialize();

			if (!string.IsNullOrEmpty(this.Definition.Enum))
			{
				this.Enumeration = this.Device.GetEnumeration(this.Definition.Enum);
			}
		}
	}
}
