/// <summary>
/// Hands out textures from a fixed set at random without repeats until they are released. The first
/// m_nFreeIndices entries of the list are the free texture indices.
/// </summary>
public class AvailableFeatureImages {

	protected int m_nFreeIndices = 0;
	protected System.Collections.Generic.List<int> m_listOfAvailabelIndices;
	protected FastTexture[] m_allTextures;
	protected System.Collections.Generic.Dictionary<FastTexture, int> m_allTextureIndices;

	public AvailableFeatureImages(FastTexture[] allTextures) {
		m_listOfAvailabelIndices = new System.Collections.Generic.List<int>(allTextures.Length);
		m_allTextureIndices = new System.Collections.Generic.Dictionary<FastTexture, int>(allTextures.Length);

		foreach (FastTexture tex in allTextures) {
			int nTexIndex = m_nFreeIndices++;
			m_listOfAvailabelIndices.Add(nTexIndex);
			m_allTextureIndices.Add(tex, nTexIndex);

			m_allTextures = allTextures;
		}
	}

	public FastTexture GetRandomTexture() {
		if (m_nFreeIndices == 0)
			return null;
		
		// Swap-remove: with a free list [0,1,2,3], picking slot 1 returns texture 1 and moves
		// index 3 into slot 1.
		var nIndex = UnityEngine.Random.Range(0, m_nFreeIndices);
		FastTexture pickedTex = m_allTextures[m_listOfAvailabelIndices[nIndex]];
		m_nFreeIndices--;
		if (nIndex < m_nFreeIndices)
			m_listOfAvailabelIndices[nIndex] = m_listOfAvailabelIndices[m_nFreeIndices];
		
		return pickedTex;
	}

	public void ReleaseTexture(FastTexture tex) {
		// The dictionary indexer throws for a texture not given to the constructor.
		int nTexIndex = m_allTextureIndices[tex];

		m_listOfAvailabelIndices[m_nFreeIndices] = nTexIndex;
		m_nFreeIndices++;
	}
}
