// Plain textured effect, with optional directional lighting.
float4x4 xWorld;
float4x4 xView;
float4x4 xProjection;
Texture xTexture;
float xAlpha;
bool xEnableLighting;
float3 xLightDirection;

sampler TextureSampler = sampler_state { texture = <xTexture>; magfilter = LINEAR; minfilter = LINEAR; mipfilter = LINEAR; };

struct VertexOut
{
    float4 Position : POSITION;
    float2 TexCoords : TEXCOORD0;
    float Light : TEXCOORD1;
};

VertexOut TexturedVS(float4 position : POSITION, float3 normal : NORMAL, float2 texCoords : TEXCOORD0)
{
    VertexOut output;
    float4x4 viewProjection = mul(xView, xProjection);
    output.Position = mul(position, mul(xWorld, viewProjection));
    output.TexCoords = texCoords;
    output.Light = 1;
    if (xEnableLighting)
        output.Light = saturate(0.4 + dot(normalize(mul(normal, (float3x3)xWorld)), -xLightDirection));
    return output;
}

float4 TexturedPS(VertexOut input) : COLOR0
{
    float4 color = tex2D(TextureSampler, input.TexCoords);
    return float4(color.rgb * input.Light, color.a * xAlpha);
}

technique Textured
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 TexturedVS();
        PixelShader = compile ps_2_0 TexturedPS();
    }
}
