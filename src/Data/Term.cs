/*
 * Term asset: a text key, an info key and its group category.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Term", menuName = "Cosplay Cafe/Term", order = 501)]
    public class Term : ScriptableObject
    {
        public string key;
        public string infoKey;
        public Group category;
    }
}
