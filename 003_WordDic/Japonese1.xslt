<?xml version="1.0" encoding="UTF-8"?>
<!--
  ことばの辞典 日本語の単語 (WordGrpDispA が書く XML) の表示用スタイルシート。
  リンク先は XML に書かれたままの値を使う (相対 href、BrowserLinkChk が解析する)。
    TRANSID  "B.<id>"    ポルトガル語の単語
    RELID    "A.<id>"    日本語の単語
    @GROUPID "AG.<code>" 分類検索 (末尾の空白は normalize-space で除く)
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="UTF-8" indent="yes"/>

  <xsl:template match="/">
    <html lang="ja">
      <head>
        <title><xsl:value-of select="WORDS/BASE/WORD"/></title>
        <style type="text/css">
          body { font-family: sans-serif; margin: 8px 12px; }
          h1 { font-size: 150%; margin: 0 0 4px 0; }
          h2 { font-size: 110%; border-bottom: 1px solid #999; margin: 16px 0 6px 0; }
          h3 { font-size: 100%; margin: 10px 0 4px 0; }
          .mean { margin: 0 0 12px 0; }
          .no { font-weight: bold; }
          .label { color: #555; }
          td { padding: 1px 12px 1px 0; }
        </style>
      </head>
      <body>
        <xsl:apply-templates select="WORDS/BASE"/>
        <xsl:if test="WORDS/SUBBASEGRP/SUBBASE">
          <h2>他の読み方</h2>
          <ul>
            <xsl:for-each select="WORDS/SUBBASEGRP/SUBBASE">
              <li>
                <xsl:value-of select="SUBWORD"/>
                <xsl:call-template name="reads">
                  <xsl:with-param name="r1" select="SUBREAD1"/>
                  <xsl:with-param name="r2" select="SUBREAD2"/>
                </xsl:call-template>
              </li>
            </xsl:for-each>
          </ul>
        </xsl:if>
        <h2>意味</h2>
        <!-- "//" also finds a MEAN left nested by a skipped (null) meaning. -->
        <xsl:apply-templates select="//MEAN[@MEANNO]"/>
        <xsl:if test="//PRGROUP/PRATICALS/PRITEM">
          <h2>簡易見出し</h2>
          <xsl:apply-templates select="//PRGROUP"/>
        </xsl:if>
      </body>
    </html>
  </xsl:template>

  <!-- 見出し語と読み方 -->
  <xsl:template match="BASE">
    <h1><xsl:value-of select="WORD"/></h1>
    <div>
      <xsl:if test="string(READ1) != ''">
        <span class="label">読み方１：</span><xsl:value-of select="READ1"/>
        <xsl:text>　</xsl:text>
      </xsl:if>
      <xsl:if test="string(READ2) != ''">
        <span class="label">読み方２：</span><xsl:value-of select="READ2"/>
      </xsl:if>
    </div>
  </xsl:template>

  <!-- 「（読み１、読み２）」: 空の読みは出さない -->
  <xsl:template name="reads">
    <xsl:param name="r1"/>
    <xsl:param name="r2"/>
    <xsl:if test="string($r1) != '' or string($r2) != ''">
      <xsl:text>（</xsl:text>
      <xsl:value-of select="$r1"/>
      <xsl:if test="string($r1) != '' and string($r2) != ''">、</xsl:if>
      <xsl:value-of select="$r2"/>
      <xsl:text>）</xsl:text>
    </xsl:if>
  </xsl:template>

  <!-- 意味ひとつ -->
  <xsl:template match="MEAN">
    <div class="mean">
      <div>
        <span class="no"><xsl:value-of select="@MEANNO"/>.</span>
        <xsl:if test="string(MSPEECH) != ''"> 【<xsl:value-of select="MSPEECH"/>】</xsl:if>
        <xsl:if test="string(MRANK) != ''"> 〔<xsl:value-of select="MRANK"/>〕</xsl:if>
        <xsl:text> </xsl:text>
        <xsl:value-of select="MITEM"/>
      </div>
      <xsl:if test="string(EXAMPLE) != ''">
        <div><span class="label">例：</span><xsl:value-of select="EXAMPLE"/></div>
      </xsl:if>
      <xsl:if test="GITEM/GROUP">
        <div>
          <span class="label">分類：</span>
          <xsl:for-each select="GITEM/GROUP">
            <xsl:if test="position() != 1">、</xsl:if>
            <a href="{normalize-space(@GROUPID)}"><xsl:value-of select="."/></a>
          </xsl:for-each>
        </div>
      </xsl:if>
      <xsl:if test="TRANSES/TITEM">
        <div>
          <span class="label">ポルトガル語訳：</span>
          <xsl:for-each select="TRANSES/TITEM">
            <xsl:if test="position() != 1">、</xsl:if>
            <a href="{normalize-space(TRANSID)}"><xsl:value-of select="TRANS"/></a>
          </xsl:for-each>
        </div>
      </xsl:if>
      <xsl:if test="RELS/RITEM">
        <div>
          <span class="label">関連語：</span>
          <xsl:for-each select="RELS/RITEM">
            <xsl:if test="position() != 1">、</xsl:if>
            <xsl:if test="string(RELTYPE) != ''">〈<xsl:value-of select="RELTYPE"/>〉</xsl:if>
            <a href="{normalize-space(RELID)}"><xsl:value-of select="REL"/></a>
          </xsl:for-each>
        </div>
      </xsl:if>
    </div>
  </xsl:template>

  <!-- 簡易見出し: 読み方パターンごとの語形一覧 -->
  <xsl:template match="PRGROUP">
    <xsl:if test="string(PRTYPE) != ''">
      <h3><xsl:value-of select="PRTYPE"/></h3>
    </xsl:if>
    <table>
      <xsl:for-each select="PRATICALS/PRITEM">
        <tr>
          <td class="label"><xsl:value-of select="PRTITLE"/></td>
          <td><xsl:value-of select="PRWORD"/></td>
          <td><xsl:value-of select="PRREAD1"/></td>
          <td><xsl:value-of select="PRREAD2"/></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
