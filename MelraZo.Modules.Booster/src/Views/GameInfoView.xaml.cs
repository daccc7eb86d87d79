using MelraZo.Interfaces.Booster.Model;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// The category of the game name input text limitation
    /// </summary>
    public enum InputTextLimitCategory
    {
        /// <summary>
        /// Numeric has the underlying value 0 and String has 1.
        /// </summary>
        Numeric,
        String
    }
}
