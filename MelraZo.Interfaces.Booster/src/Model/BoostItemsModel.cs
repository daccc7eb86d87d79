/*
 * Bindable models for boost items: a base BoostObject with a name, a description and a NeedBoost
 * flag, plus two subclasses that add an integer ID or process details. Each setter stores the new
 * value and raises PropertyChanged with the matching public name constant, but only when the value
 * differs. This lets UI bindings refresh without redundant notifications. Subclasses call the
 * protected OnPropertyChanged, so every notification flows through the single PropertyChanged
 * event.
 */
using System.ComponentModel;

namespace MelraZo.Interfaces.Booster.Model
{
	public class BoostObject : INotifyPropertyChanged
	{
		/// <summary>
		/// Name and description start as empty strings rather than null, so bindings and
		/// comparisons see text before any setter runs.
		/// </summary>
		private string _name = string.Empty;
		private string _description = string.Empty;

		/// <summary>
		/// Each constant mirrors its property name so the notification and its listeners share one
		/// spelling. If a property is renamed without updating its constant, bindings that match on
		/// the name stop refreshing.
		/// </summary>
		public const string NamePropertyName = "Name";
		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged(NamePropertyName);
				}
			}
		}


		public const string DescriptionPropertyName = "Description";
		public string Description
		{
			get
			{
				return _description;
			}

			set
			{
				if (_description != value)
				{
					_description = value;
					OnPropertyChanged(DescriptionPropertyName);
				}
			}
		}

		
		public const string NeedBoostPropertyName = "NeedBoost";
		private bool _needBoost;
		public bool NeedBoost
		{
			get
			{
				return _needBoost;
			}

			set
			{
				if (_needBoost != value)
				{
					_needBoost = value;
					OnPropertyChanged(NeedBoostPropertyName);
				}
			}
		}

		// Event
		public event PropertyChangedEventHandler PropertyChanged;

		// OnPropertyChanged
		protected void OnPropertyChanged(string propertyName)
		{
			// The null-conditional invoke skips raising the event when nothing has subscribed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public class BoostOther : BoostObject
	{
		public const string IDPropertyName = "ID";
		private int _id;
		public int ID
		{
			get
			{
				return _id;
			}

			set
			{
				if (_id != value)
				{
					_id = value;
					OnPropertyChanged(IDPropertyName);
				}
			}
		}
	}

	public class BoostProcess : BoostObject
	{
		public const string FilePathPropertyName = "FilePath";
		private string _filePath = string.Empty;
		public string FilePath
		{
			get
			{
				return _filePath;
			}

			set
			{
				if (_filePath != value)
				{
					_filePath = value;
					OnPropertyChanged(FilePathPropertyName);
				}
			}
		}

		public const string PidPropertyName = "Pid";
		private int _pid;
		public int Pid
		{
			get
			{
				return _pid;
			}

			set
			{
				if (_pid != value)
				{
					_pid = value;
					OnPropertyChanged(PidPropertyName);
				}
			}
		}

		public const string ParentPidPropertyName = "ParentPid";
		private int _parentPid;
		public int ParentPid
		{
			get
			{
				return _parentPid;
			}

			set
			{
				if (_parentPid != value)
				{
					_parentPid = value;
					OnPropertyChanged(ParentPidPropertyName);
				}
			}
		}

		public const string CpuUsagePropertyName = "CpuUsage";
		private double _cpuUsage;
		public double CpuUsage
		{
			get
			{
				return _cpuUsage;
			}

			set
			{
				// Doubles are compared exactly, so even a tiny change in CPU usage fires a
				// notification.
				if (_cpuUsage != value)
				{
					_cpuUsage = value;
					OnPropertyChanged(CpuUsagePropertyName);
				}
			}
		}

		public const string MemUsagePropertyName = "MemUsage";
		private double _memUsage;
		public double MemUsage
		{
			get
			{
				return _memUsage;
			}

			set
			{
				if (_memUsage != value)
				{
					_memUsage = value;
					OnPropertyChanged(MemUsagePropertyName);
				}
			}
		}

		public const string BlackListPropertyName = "BlackList";
		private bool _blackList;
		public bool BlackList
		{
			get
			{
				return _blackList;
			}

			set
			{
				if (_blackList != value)
				{
					_blackList = value;
					OnPropertyChanged(BlackListPropertyName);
				}
			}
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so string fields are shared and are immutable. The
		/// event's delegate field is copied too, so the clone starts with the same PropertyChanged
		/// subscribers as the original.
		/// </summary>
		public BoostProcess Clone()
		{
			return this.MemberwiseClone() as BoostProcess;
		}
	}
}
