/*
 * Static helpers that give an object's renderers Outline components and switch them on or off.
 * InitializeHighlight adds a zero-width outline to every mesh and skinned mesh child that lacks
 * one, then clears them, so it must run before the show and clear calls. Both of those climb from
 * the given object to the nearest ancestor with an IInteractable component, or to the root. They
 * then apply to every outline under that object.
 */
using UnityEngine;

namespace InteractableOutline
{
    public static class Interactable
    {
        public static void InitializeHighlight(GameObject g)
        {
            MeshRenderer[] meshRenderers = g.GetComponentsInChildren<MeshRenderer>();
            foreach (var meshRenderer in meshRenderers)
            {
                if (meshRenderer.GetComponent<Outline>() == null)
                {
                    AddOutline(meshRenderer.gameObject);
                }
            }

            SkinnedMeshRenderer[] skinnedMeshRenderers = g.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
            {
                if (skinnedMeshRenderer.GetComponent<Outline>() == null)
                {
                    AddOutline(skinnedMeshRenderer.gameObject);
                }
            }

            ClearHighlight(g);
        }

        private static void AddOutline(GameObject g)
        {
            //Add Outline;
            g.AddComponent<Outline>();
            Outline outline = g.GetComponent<Outline>();
            outline.OutlineMode = Outline.Mode.OutlineAll;
            // New outlines start at width 0; ShowHighlight sets the visible width.
            outline.OutlineWidth = 0;
        }

        /// <summary>
        /// Activate outline on the object
        /// </summary>
        /// <param name="g">Object that have the Outline component</param>
        public static void ShowHighlight(GameObject g)
        {
            GameObject temp = g;
            // The search starts at the parent, so an IInteractable on g itself is not checked. If
            // no ancestor has one, the whole hierarchy under the root is highlighted.
            while (temp.transform.parent != null)
            {
                temp = temp.transform.parent.gameObject;
                if (temp.GetComponent<IInteractable>() != null)
                {
                    break;
                }
            }

            Outline[] outlineList = temp.GetComponentsInChildren<Outline>();
            foreach (Outline outline in outlineList)
            {
                outline.enabled = true;
                outline.OutlineWidth = 2f;
            }
        }

        /// <summary>
        /// Desactivate outline on the object
        /// </summary>
        /// <param name="g">Object that have the Outline component</param>
        public static void ClearHighlight(GameObject g)
        {
            GameObject temp = g;
            // Here g itself is checked first, so an interactable object clears its own outlines.
            while (temp.GetComponent<IInteractable>() == null && temp.transform.parent != null)
            {
                temp = temp.transform.parent.gameObject;
                if (temp.GetComponent<IInteractable>() != null)
                {
                    break;
                }
            }

            Outline[] outlineList = temp.GetComponentsInChildren<Outline>();
            foreach (Outline outline in outlineList)
            {
                outline.OutlineWidth = 0f;
                outline.enabled = false;
            }
        }
    }
}
