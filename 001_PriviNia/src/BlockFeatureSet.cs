namespace PriviNia
{
    /// <summary>
    /// A set of BlockFeature boxes sharing one texture and texture scale.
    /// </summary>
    public class BlockFeatureSet : FeatureSet
    {
        public BlockFeatureSet(Texture texture, float textureScale)
        {
            Preview = true;
            Clip = true;
            Texture = texture;
            TextureScale = textureScale;
        }

        public Texture Texture { get; set; }

        public float TextureScale { get; set; }

        internal override void OnLostDevice()
        {
        }

        internal override void OnResetDevice(Graph graph)
        {
        }

        internal override void Draw(bool presentation, Graph graph)
        {
        }
    }
}
