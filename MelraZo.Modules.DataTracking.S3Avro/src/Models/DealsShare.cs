/*
 * Holds one Avro record of a timestamp, a game name and a social network enum, read and written by
 * position through Get and Put. The switch order must follow the field order in _SCHEMA.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Deals - Share
    /// </summary>
	public class DealsShare : ISpecificRecord
	{
		/// <summary>
		/// SocialNetwork is an enum with three symbols and no null branch. GameName and Timestamp
		/// accept null.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsShare"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""SocialNetwork"",""type"":{""type"":""enum"",""name"":""SharingSocialNetworks"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Facebook"",""YouTube"",""Twitter""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private SharingSocialNetworks _SocialNetwork;
		public virtual Schema Schema
		{
			get
			{
				return DealsShare._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				this._Timestamp = value;
			}
		}
		public string GameName
		{
			get
			{
				return this._GameName;
			}
			set
			{
				this._GameName = value;
			}
		}
		public SharingSocialNetworks SocialNetwork
		{
			get
			{
				return this._SocialNetwork;
			}
			set
			{
				this._SocialNetwork = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			// Position 2 returns the enum boxed. Positions 3 and above throw AvroRuntimeException.
			case 2: return this.SocialNetwork;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			// Throws on null or on a value that does not unbox to SharingSocialNetworks.
			case 2: this.SocialNetwork = (MelraZo.Modules.DataTracking.S3Avro.Models.SharingSocialNetworks)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
