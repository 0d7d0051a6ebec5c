<html>
<head>
<title>fenvozo administration - About</title>
<style>
body { font-family: sans-serif; margin: 1em 2em; }
h1 { font-size: 1.4em; }
.error { color: #b00; margin: .5em 0; }
.toolbar input { margin: 1px; }
table.fields td { padding: 2px 6px; vertical-align: top; }
</style>
</head>
<body>
<h1>About</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="about">
<div class="error">%error_message%</div>
<p class="release">%release%</p>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
