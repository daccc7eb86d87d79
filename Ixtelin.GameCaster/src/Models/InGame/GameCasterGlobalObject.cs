/*
 * Bundles in-game state into one object: enable and BRB flags, game title info, FPS config,
 * watermark position, activation data and a free-form custom setting string.
 */
using System;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.InputInterface;

namespace Ixtelin.GameCaster.Models.InGame
{
    class GameCasterGlobalObject
    {
        public bool IsInGameEnable { get; set; }

        public bool IsBRBMode { get; set; }

        public GameTitleInfo GameTitleInfo { get; set; }

        public FPSConfig FPSConfig { get; set; }

        public WatermarkPosition WatermarkPosition { get; set; }

        public ActivationData ActivationData { get; set; }

        public String CustomSetting { get; set; }
    }
}
