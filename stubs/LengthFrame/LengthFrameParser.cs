// Example frame-parser plug-in, standing for a user's plug-in DLL: frames of a length byte, that
// many payload bytes and, in the LRC flavor, an LRC byte.
using System.Collections.Generic;

using SerialWizard.Frames;

namespace LengthFrame
{
    public class LengthFrameParser : IFrameParser, ISupportFrameFlavor
    {
        private class FrameFlavor : IFrameFlavor
        {
            private string name_;
            private bool lrc_;

            public FrameFlavor(string name, bool lrc)
            {
                name_ = name;
                lrc_ = lrc;
            }

            public string Name { get { return name_; } }
            public bool Lrc { get { return lrc_; } }
        }

        private FrameFlavor[] flavors_ = { new FrameFlavor("Without LRC", false), new FrameFlavor("With LRC", true) };
        private FrameFlavor flavor_;
        private IFrameView view_;
        private List<byte> pending_ = new List<byte>();

        public LengthFrameParser()
        {
            flavor_ = flavors_[0];
        }

        public string Name { get { return "Length-prefixed frames"; } }

        public IFrameFlavor[] AvaliableFlavors { get { return flavors_; } }

        public IFrameFlavor Flavor
        {
            set
            {
                flavor_ = (FrameFlavor)value;
                pending_.Clear();
            }
        }

        public void Initialize(IFrameView view)
        {
            view_ = view;
        }

        /// <summary>
        /// Adds the whole frames to the view; a partial frame waits for the rest of its bytes.
        /// </summary>
        public void Parse(byte[] data)
        {
            pending_.AddRange(data);
            while (pending_.Count > 0 && pending_.Count >= FrameSize)
            {
                int size = FrameSize;
                view_.AddItem("Frame");
                AddPart("Length", 1);
                AddPart("Payload", pending_[0]);
                if (flavor_.Lrc)
                {
                    AddPart("LRC", 1);
                }
                view_.FinishItem(size);
                pending_.RemoveRange(0, size);
            }
        }

        private int FrameSize
        {
            get { return 1 + pending_[0] + (flavor_.Lrc ? 1 : 0); }
        }

        private void AddPart(string label, int count)
        {
            view_.AddItem(label);
            view_.UpdateItem(count);
            view_.FinishItem(0);
        }
    }
}
