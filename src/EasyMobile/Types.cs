using System;
using UnityEngine;

namespace EasyMobile
{
    /// <summary>
    /// Receives the base and remote copies of a conflicting saved game together with their data.
    /// The returned strategy chooses which copy is kept.
    /// </summary>
    public delegate SavedGameConflictResolutionStrategy SavedGameConflictResolver(
        SavedGame baseVersion, byte[] baseVersionData,
        SavedGame remoteVersion, byte[] remoteVersionData);

    /// <summary>
    /// Signature for handlers passed to ITurnBasedMultiplayerClient.RegisterMatchDelegate; both
    /// flags arrive alongside the match.
    /// </summary>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch, bool playerWantsToQuit);

    /// <summary>
    /// Parameters for a Giphy upload.
    /// </summary>
    public struct GiphyUploadParams
    {
        /// <summary>
        /// As a struct, these parameters are copied on assignment. Unset string fields are null and
        /// isHidden is false.
        /// </summary>
        public string localImagePath;
        public string sourceImageUrl;
        public string tags;
        public string sourcePostUrl;
        public bool isHidden;
    }

    /// <summary>
    /// Turn-based multiplayer API.
    /// </summary>
    public interface ITurnBasedMultiplayerClient
    {
        #region Creating and configuring matches

        /// <summary>
        /// Create a new turn based match for the specified request.
        /// </summary> 
        void CreateQuickMatch(MatchRequest request, Action<bool,TurnBasedMatch> callback);

        /// <summary>
        /// Create a match using the matchmaker UI.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <param name="cancelCallback">Cancel callback.</param>
        /// <param name="errorCallback">Error callback.</param>
        void CreateWithMatchmakerUI(MatchRequest request, Action cancelCallback, Action<string> errorCallback);

        /// <summary>
        /// Gets all matches that the currently signed in user is participating in.
        /// </summary>
        void GetAllMatches(Action<TurnBasedMatch[]> callback);

        /// <summary>
        /// Show the matches list UI.
        /// </summary>
        void ShowMatchesUI();

        /// <summary>
        /// Accept an invitation.
        /// </summary>
        /// <param name="invitation">Invitation.</param>
        /// <param name="callback">Callback.</param>
        void AcceptInvitation(Invitation invitation, Action<bool, TurnBasedMatch> callback);

        /// <summary>
        /// Registers a match delegate.
        /// </summary>
        void RegisterMatchDelegate(MatchDelegate del);
        #endregion

        #region Responding to match events

        /// <summary>
        /// Takes the turn for a match.
        /// </summary>
        void TakeTurn(TurnBasedMatch match, byte[] data, string nextParticipantId, Action<bool> callback);

        /// <summary>
        /// Takes the turn for a match.
        /// </summary>
        void TakeTurn(TurnBasedMatch match, byte[] data, Participant nextParticipant, Action<bool> callback);

        /// <summary>
        /// Gets the maximal size in bytes of match data.
        /// </summary>
        int GetMaxMatchDataSize();

        /// <summary>
        /// Finishes the match.
        /// </summary>
        void Finish(TurnBasedMatch match, byte[] data, MatchOutcome outcome, Action<bool> callback);

        /// <summary>
        /// Acknowledges a finished match.
        /// </summary>
        void AcknowledgeFinished(TurnBasedMatch match, Action<bool> callback);

        /// <summary>
        /// Leaves the match when it isn't the local player's turn.
        /// </summary>
        void LeaveMatch(TurnBasedMatch match, Action<bool> callback);

        /// <summary>
        /// Leaves the match when it is the local player's turn.
        /// </summary>
        void LeaveMatchInTurn(TurnBasedMatch match, string nextParticipantId, Action<bool> callback);

        /// <summary>
        /// Leaves the match when it is the local player's turn.
        /// </summary>
        void LeaveMatchInTurn(TurnBasedMatch match, Participant nextParticipant, Action<bool> callback);

        /// <summary>
        /// Request a rematch.
        /// </summary>
        void Rematch(TurnBasedMatch match, Action<bool, TurnBasedMatch> callback);

        /// <summary>
        /// Declines a match invitation.
        /// </summary>
        void DeclineInvitation(Invitation invitation);

        #endregion
    }
}
