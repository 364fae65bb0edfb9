/*
 * ShowPage finds or creates the page by its class name in a static table, replaces its data and
 * shows it. In HideOther mode it first collects the visible Normal pages, loads the prefab through
 * delegateSyncLoadUI if the page is closed, brings the page to the front and then hides the
 * collected pages. Hide only deactivates the object, so FindPage still returns the page, while
 * Close destroys it and the next show loads it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BribeTo.UI
{
    /// <summary>
    /// A page: one instance per page class, kept across openings. The first ShowPage, or the first
    /// after Close, loads the prefab under the UI root in the page's layer and calls Awake once.
    /// </summary>
    public abstract class BCUIPage
    {
        public static Func<string, UnityEngine.Object> delegateSyncLoadUI;
        private static readonly Dictionary<string, BCUIPage> allPages = new Dictionary<string, BCUIPage>();

        public string uiPath = string.Empty;
        public object data;
        public GameObject gameObject;
        public Transform transform;
        public UIType type;
        public UIMode mode;
        public UICollider collider;

        public BCUIPage(UIType type, UIMode mode, UICollider collider)
        {
            this.type = type;
            this.mode = mode;
            this.collider = collider;
        }

        public virtual void Awake(GameObject go)
        {
        }

        public static void ShowPage<T>() where T : BCUIPage, new()
        {
            ShowPage<T>(null);
        }

        public static void ShowPage<T>(object data) where T : BCUIPage, new()
        {
            // Type.Name has no namespace, so FindPage takes this same short name.
            string name = typeof(T).Name;
            if (!allPages.TryGetValue(name, out BCUIPage page))
            {
                page = new T();
                allPages.Add(name, page);
            }
            // Set before show, so Awake on a first load already sees it; a call without data
            // clears the previous value.
            page.data = data;
            page.show();
        }

        /// <summary>An open page (shown or hidden), else null.</summary>
        public static BCUIPage FindPage(string name)
        {
            allPages.TryGetValue(name, out BCUIPage page);
            // The table also keeps closed pages; their gameObject is null, so they give null.
            return page != null && page.gameObject != null ? page : null;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Close()
        {
            if (gameObject == null) return;
            gameObject.SetActive(false);
            UnityEngine.Object.Destroy(gameObject);
            gameObject = null;
            transform = null;
        }

        private void show()
        {
            var others = new List<BCUIPage>();
            if (mode == UIMode.HideOther)
            {
                foreach (BCUIPage page in allPages.Values)
                {
                    // Fixed and PopUp pages, and Normal pages that are already inactive, are left
                    // as they are.
                    if (page != this && page.type == UIType.Normal && page.gameObject != null && page.gameObject.activeSelf)
                    {
                        others.Add(page);
                    }
                }
            }
            if (gameObject == null)
            {
                BCUIBind.Bind();
                GameObject prefab = delegateSyncLoadUI(uiPath) as GameObject;
                gameObject = UnityEngine.Object.Instantiate(prefab, layer());
                // Instantiate adds a (Clone) suffix; this puts the prefab's name back.
                gameObject.name = prefab.name;
                transform = gameObject.transform;
                gameObject.SetActive(true);
                Awake(gameObject);
            }
            gameObject.SetActive(true);
            // Later siblings draw on top, so the page covers the others in its layer.
            transform.SetAsLastSibling();
            foreach (BCUIPage page in others)
            {
                page.Hide();
            }
        }

        private Transform layer()
        {
            GameObject root = GameObject.Find("UIRoot") ?? new GameObject("UIRoot");
            Transform layer = root.transform.Find(type.ToString());
            if (layer == null)
            {
                // Missing layers are added in this order; starting from an empty root, this puts
                // PopUp last, so it draws over Fixed and Fixed over Normal, whichever page loads
                // first.
                foreach (UIType t in new[] { UIType.Normal, UIType.Fixed, UIType.PopUp })
                {
                    if (root.transform.Find(t.ToString()) == null)
                    {
                        new GameObject(t.ToString()).transform.SetParent(root.transform, false);
                    }
                }
                layer = root.transform.Find(type.ToString());
            }
            return layer;
        }
    }
}
