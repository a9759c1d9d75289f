// Stand-in for the Spine runtime: a skeleton with named slots, a current skin and region attachments.
using System.Collections.Generic;

namespace Spine
{
    public enum TextureWrap
    {
        ClampToEdge
    }

    public class AtlasPage
    {
        public string name;
        public int width, height;
        public TextureWrap uWrap, vWrap;
        public object rendererObject;
    }

    public class AtlasRegion
    {
        public int width, height, originalWidth, originalHeight;
        public bool rotate;
        public AtlasPage page;
    }

    public class Attachment
    {
        public string Name;

        public Attachment(string name)
        {
            Name = name;
        }
    }

    public class RegionAttachment : Attachment
    {
        public object RendererObject;
        public float Width, Height, X, y, Rotation, ScaleX = 1, ScaleY = 1;
        public float[] offset = new float[8];
        public string Path;

        public float Y
        {
            get { return y; }
        }

        public RegionAttachment(string name) : base(name)
        {
        }

        public void SetUVs(float u, float v, float u2, float v2, bool rotate)
        {
        }
    }

    public class Slot
    {
        public string Name;
        public Attachment Attachment;
    }

    public class Skeleton
    {
        List<Slot> slots = new List<Slot>();

        public string Skin { get; private set; }

        public void SetSkin(string name)
        {
            Skin = name;
        }

        public Slot FindSlot(string name)
        {
            return slots.Find(s => s.Name == name);
        }

        public Slot AddSlot(string name, Attachment attachment)
        {
            Slot slot = new Slot { Name = name, Attachment = attachment };
            slots.Add(slot);
            return slot;
        }

        internal Skeleton Copy()
        {
            Skeleton copy = new Skeleton { Skin = Skin };
            foreach (Slot s in slots)
            {
                copy.AddSlot(s.Name, s.Attachment);
            }
            return copy;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimator : UnityEngine.MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }

        // Each instance poses its own skeleton, not the one of the prefab it was copied from.
        void Awake()
        {
            skeleton = skeleton.Copy();
        }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    internal class Placeholder
    {
    }
}
