/*
 * Bindable model of one tweak setting that also serves as an XML serialization record.
 * XmlSerializer writes only Code, ValueNew and RecommendValue, because the other properties carry
 * XmlIgnore. Setters raise PropertyChanged only on a real change. HasBeenTweaked drives
 * IsSelectedForTweak: marking an item tweaked deselects it, and clearing the mark reselects it.
 */
using System;

namespace MelraZo.Interfaces.Booster.Model
{
	using System.Xml.Serialization;
	using System.ComponentModel;

	public class TweakItem : INotifyPropertyChanged
	{
		public const string CodePropertyName = "Code";
		/// <summary>
		/// Strings start empty rather than null, so a fresh item serializes and binds with empty
		/// text.
		/// </summary>
		private string _code = string.Empty ;

		public string Code
		{
			get
			{
				return _code;
			}

			set
			{
				if (_code != value)
				{
					_code = value;
					this.RaisePropertyChanged(CodePropertyName);
				}
			}
		}

		public const string DescribePropertyName = "Describe";
		private string _describe = string.Empty;

		/// <summary>
		/// XmlIgnore keeps Describe out of the XML, so after deserialization it holds an empty
		/// string.
		/// </summary>
		[XmlIgnore]
		public string Describe
		{
			get
			{
				return _describe;
			}

			set
			{
				if (_describe != value)
				{
					_describe = value;
					this.RaisePropertyChanged(DescribePropertyName);
				}
			}
		}

		public const string ValueTypePropertyName = "ValueType";
		private int _valueType;

		[XmlIgnore]
		public int ValueType
		{
			get
			{
				return _valueType;
			}

			set
			{
				if (_valueType != value)
				{
					_valueType = value;
					this.RaisePropertyChanged(ValueTypePropertyName);
				}
			}
		}

		public const string ValueNamePropertyName = "ValueName";
		private string _valueName = string.Empty;

		[XmlIgnore]
		public string ValueName
		{
			get
			{
				return _valueName;
			}

			set
			{
				if (_valueName != value)
				{
					_valueName = value;
					this.RaisePropertyChanged(ValueNamePropertyName);
				}
			}
		}

		public const string ValueDefaultPropertyName = "ValueDefault";
		private string _valueDefault = string.Empty;

		[XmlIgnore]
		public string ValueDefault
		{
			get
			{
				return _valueDefault;
			}

			set
			{
				if (_valueDefault != value)
				{
					_valueDefault = value;
					this.RaisePropertyChanged(ValueDefaultPropertyName);
				}
			}
		}

		public const string ValueNewPropertyName = "ValueNew";
		private string _valueNew = string.Empty;

		public string ValueNew
		{
			get
			{
				return _valueNew;
			}

			set
			{
				if (_valueNew != value)
				{
					_valueNew = value;
					this.RaisePropertyChanged(ValueNewPropertyName);
				}
			}
		}

		public const string HasBeenTweakedPropertyName = "HasBeenTweaked";
		private bool _hasBeenTweaked;
		[XmlIgnore]
		public bool HasBeenTweaked
		{
			get
			{
				return _hasBeenTweaked;
			}

			set
			{
				if (_hasBeenTweaked != value)
				{
					_hasBeenTweaked = value;
					this.RaisePropertyChanged(HasBeenTweakedPropertyName);
					// This runs after HasBeenTweaked raises its own notification, and only when
					// the value changed. For example, setting it to true raises HasBeenTweaked,
					// then IsSelectedForTweak becomes false. Setting IsSelectedForTweak directly
					// leaves HasBeenTweaked unchanged.
					this.IsSelectedForTweak = !_hasBeenTweaked;
				}
			}
		}

		public const string IsSelectedForTweakPropertyName = "IsSelectedForTweak";
		/// <summary>
		/// New items start selected, which matches HasBeenTweaked's default of false.
		/// </summary>
		private bool _isSelectedForTweak = true;
		[XmlIgnore]
		public bool IsSelectedForTweak
		{
			get
			{
				return _isSelectedForTweak;
			}

			set
			{
				if (_isSelectedForTweak != value)
				{
					_isSelectedForTweak = value;
					this.RaisePropertyChanged(IsSelectedForTweakPropertyName);
				}
			}
		}

		public const string RecommendValuePropertyName = "RecommendValue";
		private string _recommendValue = string.Empty;

		public string RecommendValue
		{
			get
			{
				return _recommendValue;
			}

			set
			{
				if (_recommendValue != value)
				{
					_recommendValue = value;
					this.RaisePropertyChanged(RecommendValuePropertyName);
				}
			}
		}

		/// <summary>
		/// Re-raises the Describe notification without changing its value, so bound views read
		/// Describe again.
		/// </summary>
		public void RaiseTweaksDescribePropertyChanged()
		{
			this.RaisePropertyChanged(DescribePropertyName);
		}




		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(string name)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public TweakItem Clone()
		{
			// MemberwiseClone makes a shallow copy, so the copy shares its strings and the
			// PropertyChanged delegate. Handlers subscribed to the original therefore also receive
			// the copy's notifications.
			return this.MemberwiseClone() as TweakItem;
		}

	}
}
