/*
 * Keeps game-wide data in one component on an object that survives scene loads, created on first
 * access to I. NewGame replaces the avatar data but leaves the selected expedition as it was.
 */
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker
{
    public class GlobalGameData : MonoBehaviour
    {
        static GlobalGameData instance;
        public static GlobalGameData I
        {
            get
            {
                // Unity's null check is also true for a destroyed object, and OnDestroy clears the
                // field, so the next access builds a new one.
                if (instance == null)
                {
                    // Create instance
                    GameObject iobject = new GameObject("GlobalGameData");
                    instance = iobject.AddComponent<GlobalGameData>();
                    DontDestroyOnLoad(iobject);
                }
                return instance;
            }
        }

        private void OnDestroy()
        {
            instance = null;
        }

        public AvatarData avatarData { get; private set; }
        public ExpeditionData selectedExpedition { get; set; }

        public void NewGame()
        {
            avatarData = new AvatarData();
            avatarData.renownLevel = 6;
        }
    }
}
