/*
 * Keeps the active quests in a dictionary keyed by a long id, caps how many can run, and persists
 * them through the storage adapter passed to the constructor. StartQuest and RemoveQuest call each
 * quest's own start or end hook, then raise onQuestStarted or onQuestEnded. LoadQuestData replaces
 * the whole dictionary from storage and calls OnQuestLoaded on each entry. Saving and loading
 * happen only when called, or at construction when loadImmediate is set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace TorvaRa.Quests
{
    public class QuestSystem
    {
        public interface IStorageAdapter
        {
            void SaveQuests(Dictionary<long, IQuest> quests);
            Dictionary<long, IQuest> LoadQuests();
        }

        public delegate void QuestEndDelegate(long id, IQuest quest, bool wasComplete);
        public delegate void QuestStartDelegate(long id, IQuest quest);

        public event QuestStartDelegate onQuestStarted;
        public event QuestEndDelegate onQuestEnded;

        private Dictionary<long, IQuest> activeQuests;
        private IStorageAdapter storageAdapter;
        /// <summary>
        /// A value of -1 lifts the cap; StartQuest checks for it.
        /// </summary>
        public int MaxActiveQuests { get; private set; }
        public int CurrentActive
        {
            get
            {
                return this.activeQuests.Count;
            }
        }

        /// <summary>
        /// Throws on a null adapter; loadImmediate loads stored quests before the constructor
        /// returns.
        /// </summary>
        public QuestSystem(IStorageAdapter storageAdapter, int maxActiveQuests, bool loadImmediate)
        {
            if (storageAdapter == null)
            {
                throw new NullReferenceException("StorageAdapter is null, you must specify a non-null storage adapter for the quest system.");
            }

            this.storageAdapter = storageAdapter;
            this.MaxActiveQuests = maxActiveQuests;
            this.activeQuests = new Dictionary<long, IQuest>();

            if (loadImmediate)
            {
                LoadQuestData();
            }
        }

        /// <summary>
        /// Returns the id used, or -1 when the quest is null or the cap is reached.
        /// </summary>
        public long StartQuest(IQuest quest, long id = -1)
        {
            if (quest == null)
            {
                Debug.LogError("Unable to start null quest.");
                return -1;
            }

            if (id == -1)
            {
                // A default id comes from the current time in file-time ticks, moved past any id
                // already in use so two starts within the same tick get distinct ids.
                id = DateTime.Now.ToFileTimeUtc();
                while (this.activeQuests.ContainsKey(id))
                {
                    id++;
                }
            }

            // An id that is already taken ends the old quest as incomplete, which also frees a
            // slot: with a cap of 3 and 3 active, restarting an existing id leaves 2, so the new
            // quest starts.
            if (this.activeQuests.ContainsKey(id))
            {
                RemoveQuest(id, false);
            }

            // When full, the quest is neither stored nor started, and -1 is returned and logged.
            if (!this.MaxActiveQuests.Equals(-1) && this.activeQuests.Count >= this.MaxActiveQuests)
            {
                id = -1;
            }
            else
            {
                this.activeQuests[id] = quest;
                quest.OnStartQuest();

                if (onQuestStarted != null)
                {
                    onQuestStarted(id, quest);
                }
            }

            if (id.Equals(-1))
            {
                Debug.LogError("Unable to start new quest, maximum concurrent quests reached.");
            }

            return id;
        }

        public void CompleteQuest(long id)
        {
            RemoveQuest(id, true);
        }

        /// <summary>
        /// Finds the quest by reference; a quest that is not active is ignored.
        /// </summary>
        public void CompleteQuest(IQuest quest)
        {
            long id = -1;

            foreach (KeyValuePair<long, IQuest> kvp in this.activeQuests)
            {
                if (kvp.Value == quest)
                {
                    id = kvp.Key;
                    break;
                }
            }

            if (!id.Equals(-1))
            {
                CompleteQuest(id);
            }
        }

        /// <summary>
        /// The entry is removed before OnEndQuest and the event run, so handlers see it gone and
        /// can reuse the id.
        /// </summary>
        public void RemoveQuest(long id, bool wasComplete)
        {
            if (!this.activeQuests.ContainsKey(id))
            {
                return;
            }

            if (this.activeQuests.ContainsKey(id))
            {
                IQuest endedQuest = this.activeQuests[id];
                this.activeQuests.Remove(id);
                endedQuest.OnEndQuest(wasComplete);

                if (onQuestEnded != null)
                {
                    onQuestEnded(id, endedQuest, wasComplete);
                }
            }
        }

        public void LoadQuestData()
        {
            // Replaces the dictionary outright; quests active before the load are dropped without
            // OnEndQuest.
            this.activeQuests = this.storageAdapter.LoadQuests();

            foreach (KeyValuePair<long, IQuest> entry in this.activeQuests)
            {
                entry.Value.OnQuestLoaded();
            }
        }

        public void SaveQuestData()
        {
            this.storageAdapter.SaveQuests(this.activeQuests);
        }

        public IQuest GetQuest(long id)
        {
            if (this.activeQuests.ContainsKey(id))
            {
                return this.activeQuests[id];
            }

            return null;
        }

        /// <summary>
        /// Enumerates the live dictionary, so starting or removing quests during enumeration throws
        /// InvalidOperationException.
        /// </summary>
        public Dictionary<long, IQuest>.Enumerator GetEnumerator()
        {
            return this.activeQuests.GetEnumerator();
        }
    }
}
