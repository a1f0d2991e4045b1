/*
 * Defines the story data: characters with images and team colours, plus two kinds of cutscene, a
 * dialogue and a team presentation. Each CacheReference turns id lists into resolved objects in
 * the same order. GetDialogue parses the localized dialogue text into lines of the form
 * token:stringId. It matches each token to a character by dlgToken and builds a Dialogue of
 * replics, each lasting five seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;

namespace Game
{
    public class StoryCharacterRef : EntityRef
    {
        public string nameId;
        public string descriptionId;
        public string fullImage;
        public string fullImageShadow;
        public string headImage;
        public float aspectRatio;
        public float horizontalOffset;
        public int tier;
        public string dlgToken;
        public List<string> teamColorsIds;
        public List<ColorRef> teamColors;

        /** PROPERTIES **/
        
        public string name
        {
            get { return ResolveString(nameId); }
            private set { }
        }

        public string description
        {
            get { return ResolveString(descriptionId); }
            private set { }
        }
        
        /** METHODS **/

        public override void CacheReference(IReference reference)
        {
            teamColors = teamColorsIds.Select(id => reference.Get<ColorRef>(id)).ToList();
        }
    }

    /// <summary>
    /// An empty base that lets dialogues and presentations be handled as one cutscene type.
    /// </summary>
    public abstract class StoryCutsceneRef : EntityRef
    {
    }

    public class StoryDialogueRef : StoryCutsceneRef
    {
        public string dialogId;
        public List<string> teamColorsIds;
        public List<ColorRef> teamColors;
        
        /** PROPERTIES **/

        public string dialog
        {
            get { return ResolveString(dialogId); }
            private set { }
        }
        
        /** METHODS **/
        
        public override void CacheReference(IReference reference)
        {
            teamColors = teamColorsIds.Select(id => reference.Get<ColorRef>(id)).ToList();
        }

        public Dialogue GetDialogue(IReference reference)
        {
            Dialogue dialogue = new Dialogue();
            // Splits only on "\n" and drops empty lines. A trailing "\r" from Windows line ends
            // stays in the line until the Trim calls below remove it.
            var lines = dialog.Split(new[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                // Each line must contain a colon; otherwise IndexOf returns -1 and Substring(0,
                // -1) throws ArgumentOutOfRangeException. Only the first colon splits the line, so
                // any later colons stay in the string id.
                var separatorIndex = line.IndexOf(":");
                var charId = line.Substring(0, separatorIndex).Trim();
                // Scans every character for each line. An unknown token gives a null character
                // instead of an error, and when several characters share a token, the first one
                // returned by GetAll is used.
                var character = reference.GetAll<StoryCharacterRef>()
                                         .Where(c => c.dlgToken == charId).FirstOrDefault();

                // For "hero: dlg_01", separatorIndex is 4, so this takes 7 characters from index
                // 5, " dlg_01", which Trim turns into "dlg_01".
                var replicStringId = line.Substring(separatorIndex + 1, line.Length - separatorIndex - 1).Trim();

                dialogue.replics.Add(new Dialogue.Replic
                {
                    character = character,
                    textLocalized = Strings.GetString(replicStringId),
                    durationSec = 5f
                });
            }
            return dialogue;
        }
    }

    public class StoryPresentationRef : StoryCutsceneRef
    {
        public List<string> charactersIds;
        public List<StoryCharacterRef> characters;
        public List<string> teamColorsIds;
        public List<ColorRef> teamColors;
        public string teamNameId;

        /** PROPERTIES **/

        public virtual string teamName
        {
            get { return ResolveString(teamNameId); }
            private set { }
        }
        
        /** METHODS **/
        
        public override void CacheReference(IReference reference)
        {
            characters = charactersIds.Select(id => reference.Get<StoryCharacterRef>(id)).ToList();
            teamColors = teamColorsIds.Select(id => reference.Get<ColorRef>(id)).ToList();
        }
    }
}
