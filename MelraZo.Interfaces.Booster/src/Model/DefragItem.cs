/*
 * Bindable model of one defrag target. It holds the target's name, path, progress, timing,
 * fragment counts, a support flag, a TaskStates state and a Cover image record. Each setter
 * returns early when the value is unchanged and otherwise raises PropertyChanged with its name
 * constant. Clone builds a detached copy with a fresh Cover and a frozen bitmap, which WPF allows
 * to be read from any thread. Update copies another item's values onto this existing instance, so
 * views already bound to it see the changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace MelraZo.Interfaces.Booster.Model
{
	public class DefragItem : INotifyPropertyChanged
	{
		public const string NamePropertyName = "Name";
		private string _name;
		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				if (_name == value)
				{
					return;
				}

				_name = value;

				OnPropertyChanged(NamePropertyName);
			}
		}

		public const string TargetPathPropertyName = "TargetPath";
		private string _targetPath;
		public string TargetPath
		{
			get
			{
				return _targetPath;
			}

			set
			{
				if (_targetPath == value)
				{
					return;
				}

				_targetPath = value;

				OnPropertyChanged(TargetPathPropertyName);
			}
		}

		public const string DefragProcessPropertyName = "DefragProcess";
		private int _defragProcess;
		public int DefragProcess
		{
			get
			{
				return _defragProcess;
			}

			set
			{
				if (_defragProcess == value)
				{
					return;
				}

				_defragProcess = value;

				OnPropertyChanged(DefragProcessPropertyName);
			}
		}

		public const string StartAtPropertyName = "StartAt";
		/// <summary>
		/// DateTime fields hold DateTime.MinValue until a value is assigned.
		/// </summary>
		private DateTime _startAt;
		public DateTime StartAt
		{
			get
			{
				return _startAt;
			}

			set
			{
				if (_startAt == value)
				{
					return;
				}

				_startAt = value;

				OnPropertyChanged(StartAtPropertyName);
			}
		}

		public const string CompletedAtPropertyName = "CompletedAt";
		private DateTime _completedAt;
		public DateTime CompletedAt
		{
			get
			{
				return _completedAt;
			}

			set
			{
				if (_completedAt == value)
				{
					return;
				}

				_completedAt = value;

				OnPropertyChanged(CompletedAtPropertyName);
			}
		}

		/// <summary>
		/// The property and its constant keep the spelling ElapsedTiem, so bindings must use that
		/// exact name.
		/// </summary>
		public const string ElapsedTiemPropertyName = "ElapsedTiem";
		private TimeSpan _elapsedTime;
		public TimeSpan ElapsedTiem
		{
			get
			{
				return _elapsedTime;
			}

			set
			{
				if (_elapsedTime == value)
				{
					return;
				}

				_elapsedTime = value;

				OnPropertyChanged(ElapsedTiemPropertyName);
			}
		}

		public const string TotalFileCountPropertyName = "TotalFileCount";
		private int _totalFileCount;
		public int TotalFileCount
		{
			get
			{
				return _totalFileCount;
			}

			set
			{
				if (_totalFileCount == value)
				{
					return;
				}

				_totalFileCount = value;

				OnPropertyChanged(TotalFileCountPropertyName);
			}
		}

		public const string FragmentedCountBeforePropertyName = "FragmentedCountBefore";
		private int _fragmentedCountBefore;
		public int FragmentedCountBefore
		{
			get
			{
				return _fragmentedCountBefore;
			}

			set
			{
				if (_fragmentedCountBefore == value)
				{
					return;
				}

				_fragmentedCountBefore = value;

				OnPropertyChanged(FragmentedCountBeforePropertyName);
			}
		}


		public const string FragmentedCountAfterPropertyName = "FragmentedCountAfter";
		private int _fragmentedCountAfter;
		public int FragmentedCountAfter
		{
			get
			{
				return _fragmentedCountAfter;
			}

			set
			{
				if (_fragmentedCountAfter == value)
				{
					return;
				}

				_fragmentedCountAfter = value;

				OnPropertyChanged(FragmentedCountAfterPropertyName);
			}
		}

		public const string DefragSupportedPropertyName = "DefragSupported";
		private bool _defragSupported;
		public bool DefragSupported
		{
			get
			{
				return _defragSupported;
			}

			set
			{
				if (_defragSupported == value)
				{
					return;
				}

				_defragSupported = value;

				OnPropertyChanged(DefragSupportedPropertyName);
			}
		}

		/// <summary>
		/// State starts at Ready, the first TaskStates value, because enum fields default to zero.
		/// </summary>
		public const string StatePropertyName = "State";
		private TaskStates _state;
		public TaskStates State
		{
			get
			{
				return _state;
			}

			set
			{
				if (_state == value)
				{
					return;
				}

				_state = value;

				OnPropertyChanged(StatePropertyName);
			}
		}

		public const string CoverPropertyName = "Cover";
		private Cover _cover;

		public Cover Cover
		{
			get
			{
				return _cover;
			}

			set
			{
				// Cover is compared by reference, so assigning an equal but separate Cover
				// instance still notifies.
				if (_cover == value)
				{
					return;
				}

				_cover = value;

				OnPropertyChanged(CoverPropertyName);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public DefragItem Clone()
		{
			// Each property is set through its setter, but the new instance has no subscribers
			// yet, so no notification reaches anyone.
			DefragItem target = new DefragItem();
			target.CompletedAt = this.CompletedAt;
			target.Cover = new Cover();
			// Reading this.Cover.path requires the source to have a Cover; if Cover is null, a
			// NullReferenceException is thrown here.
			if (this.Cover.path != null)
			{
				target.Cover.path = this.Cover.path;
			}
			if (this.Cover.exePath != null)
			{
				target.Cover.exePath = this.Cover.exePath;
			}

			if (this.Cover.source != null)
			{
				// The bitmap is cloned and then frozen, so the copy's image is immutable, readable
				// from any thread, and independent of the original.
				target.Cover.source = this.Cover.source.Clone() as BitmapSource;
				target.Cover.source.Freeze();
			}
			// The remaining values are copied through their setters in any order, because no
			// setter depends on another property.
			target.DefragProcess = this.DefragProcess;
			target.DefragSupported = this.DefragSupported;
			target.ElapsedTiem = this.ElapsedTiem;
			target.FragmentedCountAfter = this.FragmentedCountAfter;
			target.FragmentedCountBefore = this.FragmentedCountBefore;
			target.Name = this.Name;
			target.StartAt = this.StartAt;
			target.State = this.State;
			target.TargetPath = this.TargetPath;
			target.TotalFileCount = this.TotalFileCount;
			return target;
		}

		/// <summary>
		/// Copies every property from item onto this instance except Cover. PropertyChanged is
		/// raised for each value that differs, so bound views update in place.
		/// </summary>
		public void Update(DefragItem item)
		{
			this.CompletedAt = item.CompletedAt;
			this.DefragProcess = item.DefragProcess;
			this.DefragSupported = item.DefragSupported;
			this.ElapsedTiem = item.ElapsedTiem;
			this.FragmentedCountAfter = item.FragmentedCountAfter;
			this.FragmentedCountBefore = item.FragmentedCountBefore;
			this.Name = item.Name;
			this.StartAt = item.StartAt;
			this.State = item.State;
			this.TargetPath = item.TargetPath;
			this.TotalFileCount = item.TotalFileCount;
		}
	}
	/// <summary>
	/// Plain image record holding two path strings and an optional BitmapSource. It raises no
	/// change notifications, so replacing one of its members does not refresh bindings that read it
	/// through DefragItem.
	/// </summary>
	public class Cover
	{
		public	string			path	{ get; set; }

		public	BitmapSource	source	{ get; set; }

		public	string			exePath { get; set; }
	}
}
