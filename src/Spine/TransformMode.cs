/*
 * Flag values for transform inheritance, where combined members share bits.
 */
using System;

namespace Spine {
	[Flags]
	public enum TransformMode {
		Normal = 0,
		/// <summary>
		/// 7 sets bits 1, 2 and 4, so it contains NoRotationOrReflection and NoScale.
		/// </summary>
		OnlyTranslation = 7,
		NoRotationOrReflection = 1,
		NoScale = 2,
		/// <summary>
		/// 6 is NoScale (2) plus bit 4.
		/// </summary>
		NoScaleOrReflection = 6,
	}
}
