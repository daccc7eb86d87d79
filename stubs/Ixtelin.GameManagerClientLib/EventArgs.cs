// Stand-in for the game-manager client's event arguments (Ixtelin.GameManagerClientLib, not shipped).
using System;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameManagerClientLib
{
    public class GameSignatureEventArgs : EventArgs
    {
        public GameSignatureEventArgs(GameSignature gameSignature)
        {
            this.GameSignature = gameSignature;
        }

        public GameSignature GameSignature { get; private set; }
    }

    public class GameSignatureWithPath
    {
        public GameSignature signature;
    }

    public class GameSignatureWithPathEventArgs : EventArgs
    {
        public GameSignatureWithPath GameSignatureWithPath { get; set; }
    }

    public class GameSignatureWithPid
    {
        public GameSignature signature;
    }

    public class GameSignatureWithPidEventArgs : EventArgs
    {
        public GameSignatureWithPid GameSignatureWithPid { get; set; }
    }

    public class GameSignatureUpdatedEventArgs : EventArgs
    {
        public GameSignatureUpdatedEventArgs(string propertyName, GameSignature gameSignature)
        {
            this.PropertyName = propertyName;
            this.GameSignature = gameSignature;
        }

        public string PropertyName { get; private set; }
        public GameSignature GameSignature { get; private set; }
    }

    public class GameSignaturesWithUserIdEventArgs : EventArgs
    {
        public GameSignaturesWithUserIdEventArgs(string userId)
        {
            this.UserId = userId;
        }

        public string UserId { get; private set; }
    }

    public class GameSignatureListEventArgs : EventArgs
    {
    }

    public class ScannedGameSignatureListEventArgs : EventArgs
    {
    }

    public class GameManagerServiceStatusEventArgs : EventArgs
    {
    }

    public class GameInfoDownloadStatusNotificationEventArgs : EventArgs
    {
        public EgidDownloadStatus Status { get; set; }
        public ExtendedGameInfo ExtendedGameInfo { get; set; }
    }
}
