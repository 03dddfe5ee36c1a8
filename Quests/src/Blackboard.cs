using UnityEngine;
using System.Collections.Generic;
using TorvaRa;


   /// <summary>
   /// Typed string-keyed scratch store, with optional logging of every operation.
   /// </summary>
   public class Blackboard<T> {

   const string LOG_COLOUR = "yellow";
   
   private Dictionary<string, T> data;
   public bool debug;

   // a debug bool can be used to write each storage action to the log
   public Blackboard(bool debug = false)
   {
      this.debug = debug;
      this.data = new Dictionary<string , T>();
   }

   // write a string (identifier) and value of specified type to the blackboard
   public void WriteToBlackboard(string key, T value)
   {
      // replace
      if (this.data.ContainsKey(key))
      {
         if (this.debug)
         {
            TorvaRa.MKLog.Log(string.Format("Replacing value in blackboard {0}: {1}", key, value), LOG_COLOUR);
         }
            
         this.data[key] = value;
      }
      // or add
      else
      {
         if (this.debug)
         {
            TorvaRa.MKLog.Log(string.Format("Adding value to blackboard {0}: {1}", key, value), LOG_COLOUR);
         }
            
         this.data.Add(key, value);
      }
   }

   // attempt to read a value of the defined type from the blackboard based on a string key (identifier)
   // if removeIfFound is true, the identifier will be removed
   public T TryReadFromBlackboard(string key, bool removeIfFound)
   {
      // A missing key returns default(T), which cannot be told apart from a stored default value;
      // use ContainsKey to distinguish them.
      if (data.ContainsKey(key))
      {
         T obj = this.data[key];
         
         if (debug) 
         {
            TorvaRa.MKLog.Log(string.Format("Reading key form blackboard {0}: {1}", key, obj), LOG_COLOUR);
         }
         
         if (removeIfFound)
         {
            if (debug) 
            {
               TorvaRa.MKLog.Log(string.Format("Removing key from blackboard after read '{0}'", key), LOG_COLOUR);
            }
            
            this.data.Remove(key);
         }
         
         return obj;
      }
      else
      {
         if (debug)
         {
            TorvaRa.MKLog.Log(string.Format("Unable to locate key in blackboard '{0}'", key), LOG_COLOUR);
         }

         return default(T);
      }
   }

   // remove a key from the blackboard storage
   public void RemoveFromBlackboard(string key)
   {
      if (data.ContainsKey(key))
      {
         this.data.Remove(key);

         if (debug) 
         {
            TorvaRa.MKLog.Log(string.Format("Removing key from blackboard {0}", key), LOG_COLOUR);
         }
      }
   }

   // can be used to detect if a key is already in the blackboard storage
   public bool ContainsKey(string key)
   {
      return this.data.ContainsKey(key);
   }
}
