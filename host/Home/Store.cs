// The store's part of Home: the PurchaseManager's references to the in-app products that its fields reference (Resources/IAP/<field>.json).
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeStore()
        {
            PurchaseManager purchases = sleeping.Select(o => o.GetComponent<PurchaseManager>()).FirstOrDefault(c => c) ?? Add<PurchaseManager>();
            foreach (FieldInfo field in typeof(PurchaseManager).GetFields())
            {
                if (field.FieldType == typeof(IAPItem)) Set(purchases, field.Name, Resources.Load<IAPItem>("IAP/" + field.Name));
            }
        }
    }
}
