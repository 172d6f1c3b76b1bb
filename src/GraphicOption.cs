/*
 * Pairs a graphics effect kind with an on/off flag; both types are serializable so Unity can store
 * them.
 */
using System;

[Serializable]
public enum GraphicEffect
{
	Grain = 0,
	ChromaticAberration = 1,
	Vignette = 2,
	Bloom = 3,
	ColorGrading = 4,
	ParticleSystem = 5
}

[Serializable]
public struct GraphicOption
{
	public GraphicEffect effect;
	public bool enabled;
}
