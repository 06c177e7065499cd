// 2DBasic fragment shader: texture colour times vertex colour.
uniform sampler2D xTexture;

varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
	gl_FragColor = texture2D(xTexture, vTexCoord) * vColor;
}
