// 2DBasic vertex shader: projects the sprite corner and passes its colour and texture coordinate on.
uniform vec4 xProjection[4];
uniform vec4 posFixup;

attribute vec4 position;
attribute vec4 color;
attribute vec4 texcoord;

varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
	// xProjection holds the matrix columns, so this is position * xProjection as in XNA.
	gl_Position = position * mat4(xProjection[0], xProjection[1], xProjection[2], xProjection[3]);
	vColor = color;
	vTexCoord = texcoord.xy;
	// MonoGame's fix-up: flips y when drawing into a render target and maps depth 0..1 to -1..1.
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
