/*
 * Shows a panel that lists incubators for the player to pick from, rebuilding the list on each
 * Show. Only incubators without a roost building id get an item, each wired to the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Controller;
using UnityEngine;
using GameObjectEx = ElriVex.Component.GameObjectEx;
using Object = UnityEngine.Object;

namespace ElriVex.Controller {
    public class IncubatorsSelection : MonoBehaviour {
        public GameObject list;

        public void Hide() {
            gameObject.SetActive(false);
        }


        public void Show(List<FIncubator> incubators, Action<string> onSelect) {
            gameObject.SetActive(true);

            // Last sibling draws on top of the other children of its parent.
            transform.SetAsLastSibling();
            
            this.list.ClearChildren();

            // Sorts the caller's list in place: ordinal egg id order, then most usages left first
            // within one egg id, so 3 comes before 1.
            incubators.Sort((i1,i2)=>i1.eggId==i2.eggId ? i2.usagesLeft.CompareTo(i1.usagesLeft) :
                string.CompareOrdinal(i1.eggId, i2.eggId));
            incubators.ForEach(inc => {
                // Incubators already placed in a roost building are skipped.
                if (!string.IsNullOrEmpty(inc.roostBuildingId)) return;
                var item = Instantiate((GameObject) Main.Prefabs.ui.items.incubator).GetComponent<IncubatorItemController>(); 
                item.gameObject.SetParent(list);
                item.Init(inc, onSelect);
            });

        }

        public void OpenShop() {
            GameContext.i.ShopPanel.Show();
        }

    }
}
