/*
 * Holds one set of blend settings: an on/off flag, source and destination blend modes, a blend
 * operator and a 32-bit factor. Each setting has a get/set property that stores values as given,
 * with no checks. The constructor starts with standard alpha blending, where source-alpha and
 * inverse-source-alpha are added, giving result = src·a + dst·(1−a).
 */
using System;

namespace PriviNia
{
    public class Blending : IDisposable
    {
        private bool enabled;
        private BlendModeEnum SourceBlend;
        private BlendModeEnum DestinationBlend;
        private uint factor;
        private BlendOperatorEnum BlendOp;
        public Blending()
        {
            this.enabled = true;
            this.SourceBlend = BlendModeEnum.SrcAlpha;
            this.DestinationBlend = BlendModeEnum.InvSrcAlpha;
            // Every bit of the 32-bit factor starts set. Nothing in this class interprets the
            // value.
            this.factor = 0xffffffff;
            this.BlendOp = BlendOperatorEnum.Add;
        }

        private void _Dispose()
        {
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }
        public BlendModeEnum SourceBlendMode
        {
            get
            {
                return this.SourceBlend;
            }
            set
            {
                this.SourceBlend = value;
            }
        }
        public BlendModeEnum DestinationBlendMode
        {
            get
            {
                return this.DestinationBlend;
            }
            set
            {
                this.DestinationBlend = value;
            }
        }
        public uint BlendFactor
        {
            get
            {
                return this.factor;
            }
            set
            {
                this.factor = value;
            }
        }
        public BlendOperatorEnum BlendOperator
        {
            get
            {
                return this.BlendOp;
            }
            set
            {
                this.BlendOp = value;
            }
        }
        /// <summary>
        /// Follows the usual dispose pattern. Only disposing == true reaches _Dispose. The class
        /// has no finalizer, so the false path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
